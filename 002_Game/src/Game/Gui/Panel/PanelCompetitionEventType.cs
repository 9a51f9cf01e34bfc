using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// 有關PanelCompetition介面會發生的事件
    /// </summary>
    public static class PanelCompetitionEventType {

        /// <summary>
        /// 競爭者出現演出結束
        /// </summary>
        public const int SHOW_COMPETITOR_OVER = 1;

    }
}
