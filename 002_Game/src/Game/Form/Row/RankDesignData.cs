/*
 * Reads one table row that links a character id, a rank and an avg_id. Each value comes from its
 * own cell through the base helper, which is passed zero as the fallback argument.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [System.Serializable]
    public class RankDesignData : DesignData
    {
        public int charId;
        public int rank;
        public int avgId;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.charId = GetValueFromJsonRowData<int>(jsonRowData, "char_id", 0);
            this.rank = GetValueFromJsonRowData<int>(jsonRowData, "rank", 0);
            this.avgId = GetValueFromJsonRowData<int>(jsonRowData, "avg_id", 0);
        }
    }
}
