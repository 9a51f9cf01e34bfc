namespace Game.Gui.Panel {
    /// <summary>
    /// 相簿本身的事件
    /// </summary>
    public static class PanelAlbumEventType {

        /// <summary>
        /// 觸碰右邊物件
        /// </summary>
        public const int CLICK_RIGHT_ITEM = 1;

		/// <summary>
        /// 觸碰左邊物件
        /// </summary>
        public const int CLICK_LEFT_ITEM = 2;

		/// <summary>
        /// 觸碰回到選單
        /// </summary>
        public const int CLICK_HOME_BTN = 3;
    }
}
