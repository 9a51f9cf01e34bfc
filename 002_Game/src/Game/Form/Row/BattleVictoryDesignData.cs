/*
 * Parses a row holding a single victory number, 0 when the key is absent.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class BattleVictoryDesignData : DesignData
    {
        public int victory;
        protected override  void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            victory = jsonRowData.ContainsKey("victory") ? Convert.ToInt32(jsonRowData["victory"]) : 0;
        }
	};
}
