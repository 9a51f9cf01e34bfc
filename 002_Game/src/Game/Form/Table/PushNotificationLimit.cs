namespace Game.Form.Table {
    /// <summary>
    /// 推播通知上限
    /// </summary>
    public struct PushNotificationLimit 
    {
        /// <summary>
        /// 週循環推播的上限
        /// </summary>
        public const int CycleWeekLimit = 2;

        /// <summary>
        /// 日循環推播的上限
        /// </summary>
        public const int CycleDayLimit = 7;
    }

}
