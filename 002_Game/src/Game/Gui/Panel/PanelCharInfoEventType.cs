using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// 有關角色資料觀看的事件
    /// </summary>
    public static class PanelCharInfoEventType {

        /// <summary>
        /// 離開介面
        /// </summary>
        public const int BACK_ON_CLICK = 1;

        /// <summary>
        /// 點擊角色資訊
        /// </summary>
        public const int CHAR_TAB_ON_CLICK = 2;
        //-------------------------------------------------------
        /// <summary>
        /// 點擊玩家資訊
        /// </summary>
        public const int PLAYER_TAB_ON_CLICK = 3;
        //-------------------------------------------------------
        /// <summary>
        /// 動畫播放結束
        /// </summary>
        public const int PLAY_TWEEN_FINISHED = 4;
        //-------------------------------------------------------
        /// <summary>
        /// 按下劇終
        /// </summary>
        public const int FINALE_ON_CLICK = 5;
    }
}
