/*
 * Holds display formats and currency constants for the refine screen. FormatLV(3, 10) gives "LV.3
 * / 10". FormatExp(50, 50) gives "MAX", while FormatExp(20, 50) gives "20 / 50". FormatEvolve(2,
 * 5) gives "2 / 5".
 */
using System.Collections.Generic;
using Game.Play.Currency;

namespace Game.Backpack.Refine
{
    public sealed class RefineDefine
    {
        public const string FORMAT_LV = "LV.{0} / {1}";
        public const string FORMAT_EXP = "{0} / {1}";
        public const string FORMAT_EVOLVE = "{0}~{1}";
        public const string FORMAT_MAX = "MAX";
        
        public const CurrencyType CONSUME_CURRENCY_TYPE = CurrencyType.Gem;
        public const CurrencyType ROLLBACK_CURRENCY_TYPE = CurrencyType.Gold;
        public const int ROLLBACK_CURRENCY = 10;

        /// <summary>
        /// Each array holds a start and an end. Rarities 1 to 6 all map to 1 and 5.
        /// </summary>
        public static readonly Dictionary<int, int[]> EVLOVE_RANGE = new Dictionary<int, int[]>()
        {
            {1, new int[] { 1, 5 } },
            {2, new int[] { 1, 5 } },
            {3, new int[] { 1, 5 } },
            {4, new int[] { 1, 5 } },
            {5, new int[] { 1, 5 } },
            {6, new int[] { 1, 5 } },
        };

        public static string FormatLV(int level, int maxLevel)
        {
            return string.Format(FORMAT_LV, level, maxLevel);
        }

        public static string FormatExp(int exp, int maxExp)
        {
            if(exp == maxExp)
            {
                return FORMAT_MAX;
            }
            return string.Format(FORMAT_EXP, exp, maxExp);
        }

        public static string FormatEvolve(int evolve, int maxEvolve)
        {
            return string.Format(FORMAT_EXP, evolve, maxEvolve);
        }

        /// <summary>
        /// FormatEvolveRange(3) gives "1~5". A rarity with no entry, such as 7, gives "0~0".
        /// </summary>
        public static string FormatEvolveRange(int rare)
        {
            var start = 0;
            var end = 0;
            if(EVLOVE_RANGE.ContainsKey(rare))
            {
                start = EVLOVE_RANGE[rare][0];
                end = EVLOVE_RANGE[rare][1];
            }
            return string.Format(FORMAT_EVOLVE, start, end);
        }            
    }
}
