namespace Game.Gui.Panel {
	/// <summary>
	/// PanelWeeklyStatistic動態效果群組
	/// </summary>
	public enum PanelWeeklyStatisticTweenGroup {
		/// <summary>
		/// 進場
		/// </summary>
		Entering = 1,
		/// <summary>
		/// 離場
		/// </summary>
		Leaving,
		/// <summary>
		/// 排名往上
		/// </summary>
		RankIn = 5,
		/// <summary>
		/// 排名往下
		/// </summary>
		RankOut = 4,
	}
}
