/*
 * Reads the sysmsg cell of one table row as the message text, or an empty string when the row has
 * no such key.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [System.Serializable]
    public class SysMsgDesignData : DesignData
    {
        public string text;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.text = jsonRowData.ContainsKey("sysmsg") ? jsonRowData["sysmsg"].ToString() : string.Empty;
        }
    }
}
