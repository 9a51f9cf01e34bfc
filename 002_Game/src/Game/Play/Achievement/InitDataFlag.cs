namespace Game.Play.Achievement {
	/// <summary>
	/// 初始化時回傳的資料所代表的狀態
	/// </summary>
	public enum InitDataFlag {

		/// <summary>
        /// 有成就點數
        /// </summary>
        HasPoint    = 1 << 0,
		/// <summary>
        /// 有曾經得過成就的資料
        /// </summary>
        HasAchieved = 1 << 1,
		/// <summary>
        /// 有哪些成就已經開啟
        /// </summary>
        HasOpened   = 1 << 2,
		/// <summary>
        /// 有哪些成就已領取獎勵
        /// </summary>
        HasReward   = 1 << 3,
		/// <summary>
        /// 因資料過大，分次傳送
        /// </summary>
        More        = 1 << 4,
	}
}
