using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// 分享資訊相關事件
    /// </summary>
    public static class PanelShareInfoEventType 
    {
        /// <summary>
        /// 返回(攝影畫面、渲染畫面)
        /// </summary>
        public const int BACK_ON_CLICK = 1;

        /// <summary>
        /// 道具單品被點擊
        /// </summary>
        public const int EQ_ITME_ON_CLICK = 2;
    }
}
