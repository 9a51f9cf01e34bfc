/*
 * Parses a drop row: an item id and a group number.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
	[Serializable]
    public class DropItemDesignData : DesignData
    {
        public int item;
        public int group;
        protected override  void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // The item id is read from the "v1" key.
            item    = GetValueFromJsonRowData(jsonRowData, "v1", 0);
            group   = GetValueFromJsonRowData(jsonRowData, "group", 0); 
        }
    }
}
