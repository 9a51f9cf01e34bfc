using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// PanelVip的事件類別
    /// </summary>
    public static class PanelVipEventType {

        /// <summary>
        /// 按下關閉按鈕事件
        /// </summary>
        public const int CLICK_BACK_BTN = 1;

        /// <summary>
        /// 按下寶石儲值事件
        /// </summary>
        public const int CLICK_ENTER_BTN = 2;

        /// <summary>
        /// 按下寶石交易事件
        /// </summary>
        public const int CLICK_STORE_BTN = 3;
    }
}
