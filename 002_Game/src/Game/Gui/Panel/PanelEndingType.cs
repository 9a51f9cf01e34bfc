using UnityEngine;

namespace Game.Gui.Panel {

    /// <summary>
    /// 有關PanelEnding介面會發生的事件
    /// </summary>
    public static class PanelEndingType {
        /// <summary>
        /// 顯示終止選項
        /// </summary>
        public const int SHOW_MENU_END = 1;
        
        /// <summary>
        /// 滾動字幕
        /// </summary>
        public const int STAFF_LIST_END = 2;
       
        /// <summary>
        /// 顯示獎勵提示框
        /// </summary>
        public const int SHOW_REWARD_END = 3;
    }
}
