/*
 * Parses a row with a type, a min and max bound and a group number, each 0 when its key is absent.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class AttupDesignData : DesignData
    {
        public int type;
        public int min;
        public int max;
        public int group;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // type is read from the "class" key, not "type".
            type    = jsonRowData.ContainsKey("class") ? Convert.ToInt32(jsonRowData["class"]) : 0;
            min     = jsonRowData.ContainsKey("min") ? Convert.ToInt32(jsonRowData["min"]) : 0;
            max     = jsonRowData.ContainsKey("max") ? Convert.ToInt32(jsonRowData["max"]) : 0;
            group   = jsonRowData.ContainsKey("group") ? Convert.ToInt32(jsonRowData["group"]) : 0;
        }
    };
}
