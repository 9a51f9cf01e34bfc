using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// 有關PanelBattle介面會發生的事件
    /// </summary>
    public static class PanelBattleEventType {

        /// <summary>
        /// 一倍速按下時
        /// </summary>
        public const int FASTER_ON_PRESS = 1;

        /// <summary>
        /// UI Tween結束時
        /// </summary>
        public const int RESULT_ON_FINISHED = 2;
    }
}
