using Game.Common;
using Game.Play.Schedule;

namespace Game.Schedule
{
    public static class Code
    {
        /// <summary>
        /// Ids used by the schedule plan. Premium is the item priced by cost row 6 and Advance the
        /// one priced by row 7 (see SubSceneSchedule); Money items count as gems. Sleep is the
        /// schedule that fills the days left empty.
        /// </summary>
        public static class ScheduleItemId
        {
            public const int None = 0;
            public const int Money = (int)ItemID.Gem;
            public const int Premium = (int)ItemID.AdvancedSchedule;
            public const int Advance = (int)ItemID.PremiumSchedule;
            public const int Sleep = (int)ScheduleIdDefine.Sleeping;
        }

        /// <summary>
        /// Schedule types (the type column of the schedule table).
        /// </summary>
        public static class ScheduleType
        {
            public const int Sleep = Game.Play.Schedule.ScheduleType.REST;
        }
    }
}
