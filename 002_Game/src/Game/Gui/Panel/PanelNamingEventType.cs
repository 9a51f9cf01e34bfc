using UnityEngine;

namespace Game.Gui.Panel {
	/// <summary>
	/// 有關PanelNaming介面會發生的事件
	/// </summary>
	public static class PanelNamingEventType {

		/// <summary>
        /// 按下確認按鈕
        /// </summary>
        public const int CLICK_CONFIRM_BUTTON = 1;
	}
}
