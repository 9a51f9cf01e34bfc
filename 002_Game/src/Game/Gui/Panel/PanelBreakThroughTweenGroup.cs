namespace Game.Gui.Panel {
	/// <summary>
	/// PanelBreakThrough動態效果群組
	/// </summary>
	public enum PanelBreakThroughTweenGroup {
		/// <summary>
		/// 進場
		/// </summary>
		Entering = 1,
		/// <summary>
		/// 離場
		/// </summary>
		Leaving,
	}
}
