namespace Game.Gui.Panel {
    /// <summary>
    /// 有關PanelFriend介面會發生的事件
    /// </summary>
    public static class PanelFriendEventType {

        /// <summary>
        /// 按下返回按鈕事件
        /// </summary>
        public const int HOME_ON_CLICK = 1;

        /// <summary>
        /// 取得玩家資訊事件
        /// </summary>
        public const int INFO_ON_CLICK = 2;
    }
}
