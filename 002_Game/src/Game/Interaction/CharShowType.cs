namespace Game.Interaction {
    /// <summary>
    /// 角色表演類型
    /// </summary>
    public struct CharShowType {
        /// <summary>
        /// 登入type
        /// </summary>
        public const int LOGIN = 1;
        //-------------------------------------------------------
        /// <summary>
        /// 有信件type
        /// </summary>
        public const int GOT_MAIL = 2;
        //-------------------------------------------------------
        /// <summary>
        /// 固定時間type
        /// </summary>
        public const int ON_TIME = 3;
        //-------------------------------------------------------
        /// <summary>
        /// 動態type
        /// </summary>
        public const int ACTIVITY = 4;
        //-------------------------------------------------------
        /// <summary>
        /// 閒置時間過長type
        /// </summary>
        public const int IDLE_LONG = 5;
        //-------------------------------------------------------
        /// <summary>
        /// 閒置時間type
        /// </summary>
        public const int IDLE_SHORT = 6;
        //-------------------------------------------------------
        /// <summary>
        /// 週報type
        /// </summary>
        public const int WEEKLY_STATISTIC = 7;
    }
}
