using UnityEngine;

namespace Game.Gui.Panel {
	/// <summary>
	/// 有關PanelLogin介面會發生的事件
	/// </summary>
	public static class PanelLoginEventType {

		/// <summary>
        /// 按下開始遊戲的按鈕
        /// </summary>
        public const int CLICK_START_BUTTON = 1;

		/// <summary>
		/// 按下兌換禮包碼的按鈕
		/// </summary>
		public const int CLICK_REDEEM_BUTTON = 2;
	}
}
