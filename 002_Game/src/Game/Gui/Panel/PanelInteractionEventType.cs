namespace Game.Gui.Panel {
    /// <summary>
    /// PanelInteraction的事件類別
    /// </summary>
    public static class PanelInteractionEventType {
        /// <summary>
        /// 互動任務開始事件
        /// </summary>
        public const int IA_START       = 1;

        /// <summary>
        /// 互動任務結束事件
        /// </summary>
        public const int IA_END    = 2;

        /// <summary>
        /// 結果正常播放完事件
        /// </summary>
        public const int RESULT_OK      = 3;
        /// <summary>
        /// 使用道具事件
        /// </summary>
        public const int USE_ITEM   = 4;
        /// <summary>
        /// 按下提示按鈕事件
        /// </summary>
        public const int HINT_ON_CLICK = 5;
        /// <summary>
        /// 監聽身體區塊被Click
        /// </summary>
        public const int TOUCH_AREA_ON_CLICK = 6;
    }
}
