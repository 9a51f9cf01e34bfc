using UnityEngine;

namespace Game.Gui.Panel {
	/// <summary>
	/// 有關PanelCharacterCards介面會發生的事件
	/// </summary>
	public static class PanelCharacterCardsEventType {

		/// <summary>
        /// 點擊角色或數值頁籤
        /// </summary>
        public const int CLICK_CHANGE_PAGE = 1;
		//-------------------------------------------------------
		/// <summary>
		/// 打開角色選擇的畫面
        /// </summary>
        public const int CLICK_SHOW_INFO = 2;
        //-------------------------------------------------------
        /// <summary>
        /// 點下擴充卡片槽的按鈕
        /// </summary>
        public const int CLICK_EXPAND_SLOT = 3;
        //-------------------------------------------------------
		/// <summary>
		/// 關閉介面事件
		/// </summary>
		public const int CLICK_CLOSE_PANEL = 4;
		/// <summary>
		/// 刪除卡片
		/// </summary>
		public const int DELETE_CARD = 5;
	}
}
