/*
 * Holds a map row with an event id and two tip strings, one for the disabled state and one for the
 * enabled state.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;

    [System.Serializable]
    public class MapDesignData : DesignData
    {
        public int mapEvent;
        public string disableTips;
        public string enableTips;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // Calling ToString on the string value gives back the same text, so this converts like
            // the other int fields; a missing key gives 0.
            this.mapEvent = jsonRowData.ContainsKey("map_event") ? Convert.ToInt32(jsonRowData["map_event"].ToString()) : 0;
            this.disableTips = GetValueFromJsonRowData<string>(jsonRowData, "disable_tips", string.Empty);
            this.enableTips = GetValueFromJsonRowData<string>(jsonRowData, "enable_tips", string.Empty);
        }
    }
}
