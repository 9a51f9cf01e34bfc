/*
 * Design row holding a type and an amount, read from the "type" and "amount" columns. A missing
 * column leaves its field at 0.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class SystemCostDesignData : DesignData
    {
        #region mbmer define
        public int type;
        public int amount;
        #endregion

        public SystemCostDesignData()
        {
        }

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // A present but non-numeric entry makes Convert.ToInt32 throw, so only a missing key
            // falls back to 0.
            type = jsonRowData.ContainsKey("type") ? Convert.ToInt32(jsonRowData["type"]) : 0;
            amount = jsonRowData.ContainsKey("amount") ? Convert.ToInt32(jsonRowData["amount"]) : 0;
        }
    }
}
