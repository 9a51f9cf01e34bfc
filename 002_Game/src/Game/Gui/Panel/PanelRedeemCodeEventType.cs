namespace Game.Gui.Panel {
	/// <summary>
	/// 有關PanelRedeemCode介面會發生的事件
	/// </summary>	
	public static class PanelRedeemCodeEventType {
		/// <summary>
		/// 按下返回按鈕
		/// </summary>
		public const int CLICK_HOME_BUTTON = 1;
		/// <summary>
		/// 按下兌換禮包碼的按鈕
		/// </summary>
		public const int CLICK_GENERATE_BUTTON = 2;
		/// <summary>
		/// 禮物碼冷卻倒數結束
		/// </summary>
		public const int GENERATE_COOLDOWN_OVER = 3;
		/// <summary>
		/// 動態效果群組播放結束
		/// </summary>
		public const int PLAY_TWEEN_GROUP_FINISHED = 4;
	}
}
