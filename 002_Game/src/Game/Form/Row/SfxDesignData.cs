/*
 * Maps one table row to a sound effect entry. The sename cell fills desc and the se cell fills
 * fileName; each is an empty string when its key is missing.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [System.Serializable]
    public class SfxDesignData : DesignData
    {
        public string desc;
        public string fileName;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.desc = jsonRowData.ContainsKey("sename") ? jsonRowData["sename"].ToString() : string.Empty;
            this.fileName = jsonRowData.ContainsKey("se") ? jsonRowData["se"].ToString() : string.Empty;
        }
    }
}
