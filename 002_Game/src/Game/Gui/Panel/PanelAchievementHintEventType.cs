using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// 有關成就的Hint事件
    /// </summary>
    public static class PanelAchievementHintEventType {

        /// <summary>
        /// 成就達成事件有產生改變
        /// </summary>
        public const int CHANGE_HINT = 1;
    }
}
