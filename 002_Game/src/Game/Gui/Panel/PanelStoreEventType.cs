namespace Game.Gui.Panel {
	/// <summary>
	/// 有關PanelStore介面會發生的事件
	/// </summary>
	public static class PanelStoreEventType {

		/// <summary>
		/// 按下返回按鈕事件
		/// </summary>
		public const int HOME_ON_CLICK = 1;

		/// <summary>
		/// 按下精選按鈕事件
		/// </summary>
		public const int PICKUP_ON_CLICK = 2;

		/// <summary>
		/// 降臨抽獎抽卡確認
		/// </summary>
		public const int STORE_ON_CLICK = 3;

		/// <summary>
		/// 顯示寶物庫按鈕事件
		/// </summary>
		public const int TURN_BACKPACK = 4;

		/// <summary>
		/// 轉換商店到爵位畫面
		/// </summary>
		public const int VIP_ON_CLICK = 5;
	}
}
