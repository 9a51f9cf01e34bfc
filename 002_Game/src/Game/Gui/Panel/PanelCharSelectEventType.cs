using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// 有關PanelCharSelect介面會發生的事件
    /// </summary>
    public static class PanelCharSelectEventType {

        /// <summary>
        /// 按下選擇角色的按鈕
        /// </summary>
        public const int CLICK_SELECT_BUTTON = 257;
        //-------------------------------------------------------
        /// <summary>
        /// 按下確認角色的按鈕
        /// </summary>
        public const int CLICK_CONFIRM_BUTTON = 258;

        /// <summary>
        /// 有關角色彈出視窗時提供的額外資訊的事件
        /// </summary>
        public const int POPUP_CHANGE = 259;
    }
}
