using UnityEngine;

namespace Game.Gui.Panel {
    /// <summary>
    /// 有關成就的UI事件
    /// </summary>
    public static class PanelAchievementEventType {
        //-------------------------------------------------------
        /// <summary>
        /// 按下Achievement大主題的Button
        /// </summary>
        public const int HOME_ON_CLICK = 1;
        /// <summary>
        /// 切換進入左右成就
        /// </summary>
        public const int KNIGHT_ON_CHANGE = 2;
        //-------------------------------------------------------
        /// <summary>
        /// 選擇成就類型
        /// </summary>
        public const int GROUP_ON_CHANGE = 3;
        /// <summary>
        /// 直接領取成就獎勵
        /// </summary>
        public const int REWARD_ITEM_ON_CLICK = 4;

        /// <summary>
        /// 直接領取目前成就類別中的所有成就獎勵
        /// </summary>
        public const int REWARD_ITEM_ALL_ON_CLICK = 5;
    }
}
