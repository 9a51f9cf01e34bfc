namespace Game.Gui.Panel {
	/// <summary>
	/// PanelWeeklyStatistic的事件類別
	/// </summary>
	public static class PanelWeeklyStatisticEventType {
		/// <summary>
		/// 打開上週統計
		/// </summary>
		public const int LAST_WEEK_ON_CLICK	= 1;

		/// <summary>
		/// 關閉介面
		/// </summary>
		public const int OK_ON_CLICK = 2;
	}
}
