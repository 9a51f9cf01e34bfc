using UnityEngine;

namespace Game.Gui.Panel {
	/// <summary>
	/// 有關PanelCharCardsValueSelect介面會發生的事件
	/// </summary>
	public static class PanelCharCardsValueSelectEventType {

		/// <summary>
		/// 點擊儲存按鈕
        /// </summary>
        public const int CLICK_STORE_BTN = 1;
        //-------------------------------------------------------
        /// <summary>
        /// 按下回上一層的按鈕
        /// </summary>
        public const int CLICK_BACK_BTN = 2;
        //-------------------------------------------------------
        /// <summary>
        /// 進場完成
        /// </summary>
        public const int ENTER_DONE = 3;
	}
}
