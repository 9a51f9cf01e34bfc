namespace Game.Gui.Panel {
    /// <summary>
    /// 有關聊天室介面會發生的事件
    /// </summary>
    public static class PanelChatroomEventType {

        /// <summary>
        /// 按下關閉按鈕
        /// </summary>
        public const int CLOSE_ON_CLICK = 1;
        /// <summary>
        /// 送出訊息
        /// </summary>
        public const int SEND_MESSAGE = 2;

        /// <summary>
        /// 選擇頻道
        /// </summary>
        public const int CHANNEL_SELECT = 3;

        /// <summary>
        /// 頻道介面點開時
        /// </summary>
        public const int CHANNEL_UI_ON_OPEN = 4;
    }
}
