using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// 有關問號電話的事件
    /// </summary>
    public static class PanelHelpEventType {

        /// <summary>
        /// 離開介面
        /// </summary>
        public const int BACK_ON_CLICK = 1;

		/// <summary>
        /// 點擊說明
        /// </summary>
        public const int INFO_ON_CLICK = 2;
    }
}
