namespace Game.Gui.Panel
{
    /// <summary>
    /// Condition (case type) of a daily mission row.
    /// </summary>
    public enum MissionConditionFunc
    {
        ConsumEnergy = 1,
        MatchCondition,
        PlayAdvanced,
        PurchaseItem,
        GetEnvelope,
        GetGem,
        AchieveDecoration,
        WatchStory,
        FinishAssistMission,
        ReadMail,
    }
}
