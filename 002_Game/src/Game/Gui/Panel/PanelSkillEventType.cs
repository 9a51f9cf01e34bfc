using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// PanelSkill的事件類別
    /// </summary>
    public static class PanelSkillEventType {
        /// <summary>
        /// 按下攻略球時
        /// </summary>
        public const int STRATEGY_ON_CLICK              = 1;

        /// <summary>
        /// 按下開啟技能提示時
        /// </summary>
        public const int OPEN_TOOL_TIP_ON_CLICK = 2;
        
        /// <summary>
        /// 按下下技能按鈕時
        /// </summary>
        public const int SKILL_BAR_ON_CLICK= 3;
    }
}
