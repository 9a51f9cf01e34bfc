using System.Collections.Generic;

namespace Game.Play.Achievement
{
    /// <summary>
    /// 成就奖励类
    /// </summary>
    public sealed class AchievementReward
    {
        /// <summary>
        /// 对应成就
        /// </summary>
        public int ID;
        /// <summary>
        /// 属性奖励「玩家属性」
        /// </summary>
        public List<RewardAttr> Attrs;
        /// <summary>
        /// 道具奖励「玩家背包」
        /// </summary>
        public List<RewardItem> Items;

        /// <summary>
        /// Attribute reward given to player attributes: an attribute ID and the amount.
        /// </summary>
        public class RewardAttr
        {
            /// <summary>
            /// 属性编号
            /// </summary>
            public int ID;
            /// <summary>
            /// 属性数量
            /// </summary>
            public int Amount;
        }

        /// <summary>
        /// Item reward given to the backpack: an item ID and the count.
        /// </summary>
        public class RewardItem
        {
            /// <summary>
            /// 道具编号
            /// </summary>
            public int ID;
            /// <summary>
            /// 道具数量
            /// </summary>
            public int Amount;
        }
    }
}
