/*
 * Parses a background row: a background name and a flag marking it as a CG background.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class BackgroundDesignData : DesignData
    {
        public string   bg;
        public bool     isCg;

        protected override	void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            bg  =  jsonRowData.ContainsKey("background") ? jsonRowData["background"].ToString() : string.Empty;
            // The value goes through Int16 first, so "0" is false and any other number is true;
            // text such as "true" throws.
            isCg = jsonRowData.ContainsKey("cgback") ? Convert.ToBoolean(Convert.ToInt16(jsonRowData["cgback"].ToString())) : false;
        }
    }
}
