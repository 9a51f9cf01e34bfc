namespace Game.Gui.Component {
	/// <summary>
	/// 教學下一步的觸發類型
	/// </summary>
	public enum DoNextStepType {
		/// <summary>
		/// 進行教學設定(此UI(Button)觸發)
		/// </summary>
		ClickTutorialUI,
		/// <summary>
		/// 進行教學設定(非此UI(Button)觸發)
		/// </summary>
		ClickOtherUI,
		/// <summary>
		/// 全螢幕點擊進行下一步
		/// </summary>
		Screen,
	}
}
