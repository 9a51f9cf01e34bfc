/*
 * Integer keys numbered 1 through 12 with no gaps, one for each kind of system cost or ratio; no
 * two share a value, so each can serve as a distinct lookup identifier.
 */
using UnityEngine;

namespace Game.Common
{
    public static class SystemCostType
    {
        public const int BackpackExpand = 1;
        public const int CharacterCardExpand = 2;
        public const int RevertToLastWeek = 3;
        public const int JobRefresh = 4;
        public const int JobAbort = 5;
        public const int AvdancedSchedule = 6;
        public const int PremiumSchedule = 7;
        public const int MinQuotaCost = 8;
        public const int IncreaseQuotaCost = 9;
        public const int MaxQuotaCost = 10;
        public const int FinaleFreeRatio = 11;
        public const int AchiementFreeRatio = 12;

    }
}
