namespace Game.Form.Table {
    /// <summary>
    /// 推播類型
    /// </summary>
    public enum PushNotificationType
    {
        /// <summary>
        /// 無
        /// </summary>
        None = 0,
        /// <summary>
        /// 體力全滿通知
        /// </summary>
        FullEnergy,
        /// <summary>
        /// 關閉App後開始計時通知
        /// </summary>
        AfterClose,
        /// <summary>
        /// 指定時間通知
        /// </summary>
        SpecificTime,
        /// <summary>
        /// 循環通知
        /// </summary>
        Cycle,
    }

}
