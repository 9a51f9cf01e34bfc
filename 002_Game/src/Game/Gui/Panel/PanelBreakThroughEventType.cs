namespace Game.Gui.Panel {
	/// <summary>
	/// 有關PanelBreakThrough介面會發生的事件
	/// </summary>
	public static class PanelBreakThroughEventType {

		/// <summary>
		/// 影片播放完畢
		/// </summary>
		public const int PLAY_FINISHED = 1;
	}
}
