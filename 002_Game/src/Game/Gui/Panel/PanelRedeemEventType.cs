using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// 有關PanelRedeem介面會發生的事件
    /// </summary>
    public static class PanelRedeemEventType {

        /// <summary>
        /// 按下確認按鈕
        /// </summary>
        public const int CLICK_CONFIRM_BUTTON = 1;

        /// <summary>
        /// 按下取消按鈕
        /// </summary>
        public const int CLICK_CANCEL_BUTTON = 2;
    }
}
