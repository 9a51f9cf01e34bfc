namespace Game.Gui.Panel {
    /// <summary>
    /// 有關PanelCommercial介面會發生的事件
    /// </summary>
    public static class PanelCommercialEventType {

        /// <summary>
        /// 按下返回按鈕
        /// </summary>
        public const int CLICK_BACK_BTN = 1;

        /// <summary>
        /// 按下頁籤按鈕
        /// </summary>
        public const int CLICK_CHANGE_PAGE = 2;
    }
}
