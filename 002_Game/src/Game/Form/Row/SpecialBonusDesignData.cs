/*
 * Reads one special bonus row that holds a name number and four slots. Each slot has a
 * friend_bonus, a type and a bonus value, and the slot number 1 to 4 is the suffix digit in its
 * column names. The slots are kept as separate fields rather than a list.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [System.Serializable]
    public class SpecialBonusDesignData : DesignData
    {
        public int name;
        public int friendBonus1;
        public int type1;
        public int bonus1;
        public int friendBonus2;
        public int type2;
        public int bonus2;
        public int friendBonus3;
        public int type3;
        public int bonus3;
        public int friendBonus4;
        public int type4;
        public int bonus4;
        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // name is an integer here, and a missing name cell gives 2 rather than 0, unlike every
            // other field in this row.
            this.name = jsonRowData.ContainsKey("name") ? Convert.ToInt32(jsonRowData["name"]) : 2;
            // Each absent slot cell is 0, so a row with only slot 1 filled leaves slots 2 to 4 all
            // zero.
            this.friendBonus1 = jsonRowData.ContainsKey("friend_bonus1") ? Convert.ToInt32(jsonRowData["friend_bonus1"]) : 0;
            this.type1 = jsonRowData.ContainsKey("type1") ? Convert.ToInt32(jsonRowData["type1"]) : 0;
            this.bonus1 = jsonRowData.ContainsKey("bonus1") ? Convert.ToInt32(jsonRowData["bonus1"]) : 0;
            this.friendBonus2 = jsonRowData.ContainsKey("friend_bonus2") ? Convert.ToInt32(jsonRowData["friend_bonus2"]) : 0;
            this.type2 = jsonRowData.ContainsKey("type2") ? Convert.ToInt32(jsonRowData["type2"]) : 0;
            this.bonus2 = jsonRowData.ContainsKey("bonus2") ? Convert.ToInt32(jsonRowData["bonus2"]) : 0;
            this.friendBonus3 = jsonRowData.ContainsKey("friend_bonus3") ? Convert.ToInt32(jsonRowData["friend_bonus3"]) : 0;
            this.type3 = jsonRowData.ContainsKey("type3") ? Convert.ToInt32(jsonRowData["type3"]) : 0;
            this.bonus3 = jsonRowData.ContainsKey("bonus3") ? Convert.ToInt32(jsonRowData["bonus3"]) : 0;
            this.friendBonus4 = jsonRowData.ContainsKey("friend_bonus4") ? Convert.ToInt32(jsonRowData["friend_bonus4"]) : 0;
            this.type4 = jsonRowData.ContainsKey("type4") ? Convert.ToInt32(jsonRowData["type4"]) : 0;
            this.bonus4 = jsonRowData.ContainsKey("bonus4") ? Convert.ToInt32(jsonRowData["bonus4"]) : 0;
        }
    }
}
