/*
 * Maps indexes and ranks to icon IDs, given as the int values of enum members.
 */
using System;
using Game.Core.Common;
using Game.Gui.Component;
using UnityEngine;

namespace Game.Common
{
    public static class CommonIcon
    {
        /// <summary>
        /// T must be an enum. index follows Enum.GetValues order, which is sorted by underlying
        /// value, and an out-of-range index throws.
        /// </summary>
        public static int GetIconID<T>(int index)
        {
            return (int)Enum.GetValues(typeof(T)).GetValue(index);
        }

        public static int GetRankIconID(int rank)
        {
            // Ranks 1 to 6 map to D through SS; any other rank falls back to D.
            var assetDic = new System.Collections.Generic.Dictionary<int,RankIcon>() { { 1, RankIcon.D }, { 2, RankIcon.C }, { 3, RankIcon.B }, { 4, RankIcon.A }, { 5, RankIcon.S }, { 6, RankIcon.SS } };
            var assetData = assetDic.ContainsKey(rank) ? assetDic[rank] : RankIcon.D;
            return (int)assetData;
        }
    }
}
