namespace Game.Gui.Panel {
    /// <summary>
    /// PanelJob的事件類別
    /// </summary>
    public static class PanelJobEventType {
        /// <summary>
        /// 領取任務按鈕被按下
        /// </summary>
        public const int RECEIVE_ON_CLICK       = 1;

        /// <summary>
        /// 重新整理按鈕被按下
        /// </summary>
        public const int REFRESH_ON_CLICK   = 2;

        /// <summary>
        /// 放棄按鈕被按下
        /// </summary>
        public const int ABORT_ON_CLICK      = 3;

        /// <summary>
        /// 關閉按鈕被按下
        /// </summary>
        public const int CLOSE_ON_CLICK      = 4;
    }
}
