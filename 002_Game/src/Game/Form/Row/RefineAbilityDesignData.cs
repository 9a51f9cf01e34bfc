/*
 * Parses up to ten numbered ability slots from one table row and sums the attribute bonuses
 * unlocked up to a given level. DetailParseDesignData scans slots 1 to 10 in order, builds an
 * AbilityDetail from each slot's five cells, and stops at the first slot that lacks any of them.
 * GetAttrAddition and GetAttrMultiplication both call SumAttr, which filters the list by level,
 * type, arithmetic code and group and adds up v2.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class RefineAbilityDesignData : DesignData
    {
        public enum AbilityType
        {
            attr = 1,
            skill = 2
        };

        public enum AttrArithmetic
        {
            addition = 1,
            multiplication = 2
        }

        [Serializable]
        public class AbilityDetail
        {
            public int level;
            public AbilityType type;
            public int group;
            public int v1;
            public int v2;
        }

        /// <summary>
        /// Format patterns for slot i; the value keys use a g prefix, so slot 3 reads level3,
        /// type3, group3, g3_v1 and g3_v2.
        /// </summary>
        private const string FILED_LEVEL = "level{0}";
        private const string FILED_TYPE = "type{0}";
        private const string FILED_GROUP = "group{0}";
        private const string FILED_V1 = "g{0}_v1";
        private const string FILED_V2 = "g{0}_v2";

        public List<AbilityDetail> abilities;
        
        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            abilities = new List<AbilityDetail>();
            for (int i = 1; i <= 10; i++)
            {
                var fLevel = String.Format(FILED_LEVEL, i);
                var fType = String.Format(FILED_TYPE, i);
                var fGroup = String.Format(FILED_GROUP, i);
                var fv1 = String.Format(FILED_V1, i);
                var fv2 = String.Format(FILED_V2, i);

                // A gap ends the scan: if slot 4 lacks any of its five keys, slots 5 to 10 are
                // never read, even when they are present.
                if (!jsonRowData.ContainsKey(fLevel) || !jsonRowData.ContainsKey(fType) || !jsonRowData.ContainsKey(fGroup)
                    || !jsonRowData.ContainsKey(fv1) || !jsonRowData.ContainsKey(fv2))
                {
                    break;
                }

                var type = Convert.ToInt32(jsonRowData[fType]);
                // A type other than 1 or 2 skips only this slot; the loop carries on with the next
                // index.
                if (!Enum.IsDefined(typeof (AbilityType), type))
                {
                    continue;
                }

                AbilityDetail ad = new AbilityDetail();

                ad.level = Convert.ToInt32(jsonRowData[fLevel]);
                ad.type = (AbilityType)type;
                ad.group = Convert.ToInt32(jsonRowData[fGroup]);
                ad.v1 = Convert.ToInt32(jsonRowData[fv1]);
                ad.v2 = Convert.ToInt32(jsonRowData[fv2]);

                abilities.Add(ad);
            }
        }

        /// <summary>
        /// v1 holds the arithmetic code and v2 the amount, and a slot counts when its level is at
        /// most lv. Example: attr slots (level 1, group 5, v1 1, v2 10) and (level 3, group 5, v1
        /// 1, v2 5) give 10 for lv 2 and 15 for lv 3.
        /// </summary>
        private int SumAttr(int lv, int attrID, AttrArithmetic arithmetic)
        {
            int i = 0;
            for (var j = 0; j < abilities.Count; j ++ )
            {
                var ability = abilities[j];

                if (ability.level > lv)
                {
                    continue;
                }
                if (ability.type != AbilityType.attr)
                {
                    continue;
                }
                if (ability.v1 != (int)arithmetic)
                {
                    continue;
                }
                if (ability.group != attrID)
                {
                    continue;
                }
                i += ability.v2;
            }

            return i;
        }
        
        public int GetAttrAddition(int lv, int attrID)
        {
            return SumAttr(lv, attrID, AttrArithmetic.addition);
        }

        /// <summary>
        /// The sum is read as hundredths and becomes a float before the division, so a total of 25
        /// returns 0.25 instead of being truncated.
        /// </summary>
        public float GetAttrMultiplication(int lv, int attrID)
        {
            float i = SumAttr(lv, attrID, AttrArithmetic.multiplication);

            return i/100;
        }
    }
}
