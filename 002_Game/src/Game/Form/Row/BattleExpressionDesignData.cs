/*
 * Parses a battle expression row: a clip name and two on/off flags.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
	[Serializable]
    public class BattleExpressionDesignData : DesignData
    {
        public string clip;
        public bool charge;
        public bool swap;

        protected override	void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            clip    = jsonRowData.ContainsKey("clip") ? jsonRowData["clip"] : string.Empty;
            // The flags are read as numbers and then converted, so "0" or a missing key gives
            // false and "1" gives true.
            charge  = jsonRowData.ContainsKey("charge") ? Convert.ToBoolean(Convert.ToInt16(jsonRowData["charge"].ToString())) : false;
            swap    = jsonRowData.ContainsKey("swap") ? Convert.ToBoolean(Convert.ToInt16(jsonRowData["swap"].ToString())) : false;
        }
    };
}
