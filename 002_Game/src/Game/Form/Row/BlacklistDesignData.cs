/*
 * Parses a row holding one background id from "bg_id", defaulting to 0.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
	[Serializable]
    public class BlacklistDesignData : DesignData
    {
        public int bgId;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            bgId    = GetValueFromJsonRowData(jsonRowData, "bg_id", 0);
        }
    }
}
