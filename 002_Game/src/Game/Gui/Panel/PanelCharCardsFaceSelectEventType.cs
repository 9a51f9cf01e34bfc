using UnityEngine;

namespace Game.Gui.Panel {
	/// <summary>
	/// 有關PanelCharCardsFaceSelect介面會發生的事件
	/// </summary>
	public static class PanelCharCardsFaceSelectEventType {

		/// <summary>
        /// 按下回上一層的按鈕
        /// </summary>
        public const int CLICK_BACK_BTN = 1;
		//-------------------------------------------------------
		/// <summary>
		/// 按下選擇CG表情的按鈕
		/// </summary>
		public const int SELECT_CG_FACE = 2;
		/// <summary>
		/// 進場完成
		/// </summary>
		public const int ENTER_DONE = 3;
	}
}
