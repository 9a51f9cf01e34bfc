namespace Game.Gui.Panel {
    /// <summary>
    /// 城市地圖相關事件
    /// </summary>
    public static class PanelCityMapEventType {

        /// <summary>
        /// 按下切換地圖按鈕
        /// </summary>
        public const int SWITCH_MAP_ON_CLICK = 1;

        /// <summary>
        /// 按下移動按鈕
        /// </summary>
        public const int MAP_ITEM_ON_CLICK = 2;

        /// <summary>
        /// 按下領獎失敗提示按鈕，或是按了移動按鈕
        /// </summary>
        public const int MAP_ITEM_ON_TIP = 3;

        /// <summary>
        /// 關閉提示框事件
        /// </summary>
        public const int CLOSE_ITEM_TIP = 4;
    }
}
