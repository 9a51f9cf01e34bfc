/*
 * Parses a BGM row: a display text and the BGM name.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class BgmDesignData : DesignData
    {
        public string desc;
        public string bgm;

        protected override	void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // desc is filled from the "name" key; both fields are empty when missing.
            desc    = jsonRowData.ContainsKey("name") ? jsonRowData["name"] : string.Empty;
            bgm     = jsonRowData.ContainsKey("bgm") ? jsonRowData["bgm"] : string.Empty;
        }
    };
}
