namespace Game.Gui.Panel {
    /// <summary>
    /// 有關PanelMailbox介面會發生的事件
    /// </summary>
    public static class PanelMailboxEventType  {

        /// <summary>
        /// 按下返回按鈕事件
        /// </summary>
        public const int HOME_ON_CLICK = 1;

        /// <summary>
        /// 動態效果播放結束事件
        /// </summary>
        public const int PLAY_TWEEN_FINISHED = 2;

        /// <summary>
        /// 按下個別信件按鈕事件
        /// </summary>
        public const int MAIL_ON_CLICK = 3;

        /// <summary>
        /// 按下全部領取按鈕事件
        /// </summary>
        public const int RECEIVE_ALL_ON_CLICK = 4;
    }
}
