/*
 * Holds one login bonus row: a group id, a day count, an item id and an amount. They are read from
 * the keys group, days, item and amount through the DesignData helper, with 0 as the fallback.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;

    [System.Serializable]
    public class LoginBonusDesignData : DesignData
    {
        public int groupId;
        public int days;
        public int itemId;
        public int amount;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.groupId = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "group", 0);
            this.days = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "days", 0);
            this.itemId = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "item", 0);
            this.amount = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "amount", 0);
        }
    }
}
