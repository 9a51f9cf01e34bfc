/*
 * Maps one table row to a storyboard entry: group, storyboard number, name and a restrict value.
 * Missing cells give zero or an empty name.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [System.Serializable]
    public class StoryboardDesignData : DesignData
    {
        public int group;
        public int storyboard_number;
        public string storyboard_name;
        public int restrict;
        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // Each key is the same text as its field name, including storyboard_number and
            // storyboard_name.
            this.group = jsonRowData.ContainsKey("group") ? Convert.ToInt32(jsonRowData["group"]) : 0;
            this.storyboard_number = jsonRowData.ContainsKey("storyboard_number") ? Convert.ToInt32(jsonRowData["storyboard_number"]) : 0;
            this.storyboard_name = jsonRowData.ContainsKey("storyboard_name") ? jsonRowData["storyboard_name"] : string.Empty;
            this.restrict = jsonRowData.ContainsKey("restrict") ? Convert.ToInt32(jsonRowData["restrict"]) : 0;
        }
    }
}
