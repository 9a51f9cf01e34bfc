namespace Game.Gui.Panel {
	/// <summary>
	/// PanelRedeemCode動態效果群組
	/// </summary>
	public enum PanelRedeemCodeTweenGroup {
		/// <summary>
		/// 無
		/// </summary>
		None = 0,
		/// <summary>
		/// 進場
		/// </summary>
		Entering = 1,
		/// <summary>
		/// 離場
		/// </summary>
		Leaving,
		/// <summary>
		/// 轉場
		/// </summary>
		Transiting,
		/// <summary>
		/// 直接初始化第一種排版
		/// </summary>
		InitLayout1,
		/// <summary>
		/// 直接初始化第二種排版
		/// </summary>
		InitLayout2,
	}
}
