using System;

namespace Game.Gui.Panel {
	/// <summary>
	/// 支援任務UI
	/// </summary>
	[Serializable]	
	public struct AssistMissionUI {
		/// <summary>
		/// 任務說明
		/// </summary>
		public UILabel descLabel;
		/// <summary>
		/// 任務目標
		/// </summary>
		public UILabel objLabel;
        /// <summary>
        /// 獎勵
        /// </summary>
        public UILabel rewardLabel;
		/// <summary>
		/// 剩餘時間
		/// </summary>
		public UILabel deadlineLabel;
		/// <summary>
		/// 達成度
		/// </summary>
		public UILabel achieveLabel;
		/// <summary>
		/// 領取獎勵按鈕
		/// </summary>
		public UIButton rewardBtn;
		/// <summary>
		/// 預定表按鈕
		/// </summary>
		public UIButton scheduleBtn;
		/// <summary>
		/// 已完成圖片
		/// </summary>
		public UISprite complete;
	}

}
