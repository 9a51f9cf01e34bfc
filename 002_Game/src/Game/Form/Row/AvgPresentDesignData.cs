/*
 * Parses a row tying an item id to a character id and an event id.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
	[Serializable]
    public class AvgPresentDesignData : DesignData
    {

        public int itemID;

        public int charID;

        public int eventID;

        protected override  void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // Each absent key leaves its field at 0.
            itemID  = jsonRowData.ContainsKey("item_id") ? Convert.ToInt32(jsonRowData["item_id"]) : 0;
            charID  = jsonRowData.ContainsKey("char_id") ? Convert.ToInt32(jsonRowData["char_id"]) : 0;
            eventID = jsonRowData.ContainsKey("event") ? Convert.ToInt32(jsonRowData["event"]) : 0;
        }
	};
}
