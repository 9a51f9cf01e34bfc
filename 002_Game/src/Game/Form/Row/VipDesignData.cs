/*
 * Design row for one VIP level's figures: several counters, a token amount and two item rewards,
 * each reward stored as an id plus a count.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class VipDesignData : DesignData
    {
        #region mbmer define
        public int curr_num;
        public int lifetime;
        /// <summary>
        /// Read from the schedule_quota column, not from a column named week.
        /// </summary>
        public int week;
        public int token;
        /// <summary>
        /// Read from the mission_poke column.
        /// </summary>
        public int poke;
        public int item1;
        public int item_num1;
        public int item2;
        public int item_num2;
        #endregion

        public VipDesignData()
        {

        }

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // Every column defaults to 0 when absent, so a row with no second reward has item2 and
            // item_num2 at 0.
            curr_num = GetValueFromJsonRowData<int>(jsonRowData, "curr_num", 0);
            lifetime = GetValueFromJsonRowData<int>(jsonRowData, "lifetime", 0);
            week = GetValueFromJsonRowData<int>(jsonRowData, "schedule_quota", 0);
            token = GetValueFromJsonRowData<int>(jsonRowData, "token", 0);
            poke = GetValueFromJsonRowData<int>(jsonRowData, "mission_poke", 0);
            item1 = GetValueFromJsonRowData<int>(jsonRowData, "item1", 0);
            item_num1 = GetValueFromJsonRowData<int>(jsonRowData, "item_num1", 0);
            item2 = GetValueFromJsonRowData<int>(jsonRowData, "item2", 0);
            item_num2 = GetValueFromJsonRowData<int>(jsonRowData, "item_num2", 0);
        }
    }
}
