namespace Game.Gui.Component {
	/// <summary>
	/// 星期字串ID定義
	/// </summary>
	public enum WeekStringID {
		/// <summary>
		/// 星期一
		/// </summary>
		Monday = 181,
		/// <summary>
		/// 星期二
		/// </summary>
		Tuesday = 182,
		/// <summary>
		/// 星期三
		/// </summary>
		Wednesday = 183,
		/// <summary>
		/// 星期四
		/// </summary>
		Thursday = 184,
		/// <summary>
		/// 星期五
		/// </summary>
		Friday = 185,
		/// <summary>
        /// 星期六
        /// </summary>
        Saturday = 186,
		/// <summary>
		/// 星期日
		/// </summary>
		Sunday = 187,
	}
}
