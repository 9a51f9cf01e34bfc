using System;

namespace Game.Gui.Panel {
	/// <summary>
	/// 主線事件提示UI
	/// </summary>
	[Serializable]	
	public struct EventHintUI {
		/// <summary>
		/// 標題
		/// </summary>
		public UILabel titleLabel;
		/// <summary>
		/// 事件時間
		/// </summary>
		public UILabel timeLabel;
		/// <summary>
		/// 條件1
		/// </summary>
		public UILabel cond1Label;
		/// <summary>
		/// 條件2
		/// </summary>
		public UILabel cond2Label;
		/// <summary>
		/// 事件觸發資訊1
		/// </summary>
		public UILabel trigger1Label;
		/// <summary>
		/// 事件觸發資訊2
		/// </summary>
		public UILabel trigger2Label;
		/// <summary>
		/// 收到道具數
		/// </summary>
		public UILabel itemNumLabel;
		/// <summary>
		/// 關閉視窗按鈕
		/// </summary>
		public UIButton closeBtn;
		/// <summary>
		/// 還原時間按鈕
		/// </summary>
		public UIButton revertBtn;
		/// <summary>
		/// 行程表按鈕
		/// </summary>
		public UIButton scheduleBtn;
	}
}
