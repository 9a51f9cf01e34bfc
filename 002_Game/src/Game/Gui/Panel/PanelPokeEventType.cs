using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// 有關紀念物場景的事件
    /// </summary>
    public static class PanelPokeEventType {

        /// <summary>
        /// 物品欄按下
        /// </summary>
        public const int SLOT_ON_CLICK = 1;

        /// <summary>
        /// 物品戳戳完
        /// </summary>
        public const int POKE_ON_FINISH = 2;
    }
}
