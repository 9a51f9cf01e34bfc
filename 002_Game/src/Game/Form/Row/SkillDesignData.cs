/*
 * Maps one table row to a skill's name, storyboard id and group. Missing cells give an empty name
 * and zero numbers, while a non-numeric storyboard or group cell throws from Convert.ToInt32.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [System.Serializable]
    public class SkillDesignData : DesignData
    {
        public string name;
        public int storyboard;
        public int group;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.name = jsonRowData.ContainsKey("name") ? jsonRowData["name"] : string.Empty;
            this.storyboard = jsonRowData.ContainsKey("storyboard") ? Convert.ToInt32(jsonRowData["storyboard"]) : 0;
            this.group = jsonRowData.ContainsKey("group") ? Convert.ToInt32(jsonRowData["group"]) : 0;
        }
    }
}
