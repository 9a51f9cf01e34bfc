using Game.Common;

namespace Game.Const
{
    /// <summary>
    /// Design ids read by the achievement panel. The reward texts are system messages; the
    /// stamina one (count before name) is 1312, the gap in SysMsgID's achievement run.
    /// </summary>
    public enum SystemMsg
    {
        Achievement_Reward_Item = (int)SysMsgID.AchievementRewardItem,
        Achievement_Reward_UnLockChatacter = (int)SysMsgID.AchievementRewardCharacter,
        Achievement_Reward_UnLockCG = (int)SysMsgID.AchievementRewardCG,
        Achievement_Reward_Item_Stamina = 1312,
        /// <summary>
        /// A system cost row: its type is the item whose reward count is discounted, its amount the
        /// percentage kept. The achievement's own row, SystemCostType.AchiementFreeRatio.
        /// </summary>
        System_Msg_Needed_To_Discount_Type = SystemCostType.AchiementFreeRatio,
    }
}
