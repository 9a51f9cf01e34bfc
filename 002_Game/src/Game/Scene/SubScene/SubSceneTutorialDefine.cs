namespace Game.Scene.SubScene
{
    public static class SubSceneTutorialEventType
    {
        public const int INTERACTION_END = 1;
    }

    /// <summary>
    /// Steps are grouped in blocks: 1 to 19 for schedule and battle, 31 to 36 for map interaction,
    /// 41 to 51 for weekly, mall and finale, and 61 to 65 for card and store choice. No step has
    /// value 18, and TutorialStepEnd (66) follows the last step. ClickShoppingTab and ItemTips
    /// stand for ClickBuyRoundEnd, the last shopping step and the last of the mall (43 to 50): a
    /// restart from a step after ClickMall up to it reopens the mall, from ConfirmTofinale it goes
    /// back to ClickMall.
    /// </summary>
    public enum TutorialStep
    {
        Start = 1, Intro = 2, ClickEventTip = 3, EventTipShow = 4,
        EventTipShow2 = 5, EventTip = 6, ClieckSchedule = 7, ShowScheduleIcon = 8,
        ScheduleControl = 9, SelectFriend = 10, AfterSelectFriend = 11, BattleStart = 12,
        BattleFirstRound = 13, ClickAttackBody = 14, BattleSecnondRoundStart = 15, BattleSecnondRoundStep2 = 16,
        BattleSecnondRoundStep3 = 17, BattleEnd = 19,
        ClickMapIcon = 31, InteractionFirstStep = 32, InteractionSecondStep = 33, InteractionThirdStep = 34,
        InteractionFourthStep = 35, InteractionFifthStep = 36,
        WeeklyStatistic = 41, ClickAddFriend = 42, ClickMall = 43,
        ClickGachaOnce = 44, ConfirmGacha = 45, GachaStart = 46, GachaControl = 47, GachaEnd = 48,
        ClickShopping = 49, ClickBuyRoundEnd = 50, ClickShoppingTab = 50, ItemTips = 50,
        ConfirmTofinale = 51,

        SelectCharCard = 61,
        SelectStoreAttr1 = 62, SelectStoreAttr2 = 63, SelectStoreAttr3 = 64, SelectStoreAttr4 = 65,

        TutorialStepEnd = 66

    }
}
