namespace Game.Play.Achievement {
	/// <summary>
	/// 成就類型
	/// </summary>
    public enum GroupTypes {
        /// <summary>
        /// 故事向
        /// </summary>
        Story   = 1,
        /// <summary>
        /// 功績向
        /// </summary>
        Great   = 2,
        /// <summary>
        /// 戰鬥
        /// </summary>
        Battle  = 3,
        /// <summary>
        /// 一般
        /// </summary>
        Common  = 4,
        /// <summary>
        /// 不明確
        /// </summary>
        Unknown = 9,
    }
}
