namespace Game.Play.Achievement {
	/// <summary>
	/// Update時回傳的資料所代表的狀態
	/// </summary>
	public enum ResultTypes {

		/// <summary>
        /// 從 FALSE 變為 TRUE 的目標
        /// </summary>
        Opened = 1<<0,

		/// <summary>
        /// 可領獎勵的目標
        /// </summary>
        Gained = 1<<1,

		/// <summary>
        /// 成就點數增加
        /// </summary>
        PointIncreased = 3,
    }
}
