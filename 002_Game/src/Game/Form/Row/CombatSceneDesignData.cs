/*
 * Parses a combat scene row: the start_m/start_d and end_m/end_d number pairs, a scene name and a
 * group number. Absent numeric keys give 0, and an absent scene gives an empty string.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class CombatSceneDesignData : DesignData
    {
        public int start_m;
        public int start_d;
        public int end_m;
        public int end_d;
        public string scene;
        public int group;

        protected override	void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // Convert.ToInt32 throws on an empty or non-numeric value, so a present key must hold
            // digits.
            start_m = jsonRowData.ContainsKey("start_m") ? Convert.ToInt32(jsonRowData["start_m"]) : 0;
            start_d = jsonRowData.ContainsKey("start_d") ? Convert.ToInt32(jsonRowData["start_d"]) : 0;
            end_m   = jsonRowData.ContainsKey("end_m") ? Convert.ToInt32(jsonRowData["end_m"]) : 0;
            end_d   = jsonRowData.ContainsKey("end_d") ? Convert.ToInt32(jsonRowData["end_d"]) : 0;
            scene   = jsonRowData.ContainsKey("scene") ? jsonRowData["scene"] : string.Empty;
            group   = jsonRowData.ContainsKey("group") ? Convert.ToInt32(jsonRowData["group"]) : 0;
        }
    }
}
