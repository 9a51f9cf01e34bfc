/*
 * Parses a row holding one dialogue text, empty when the "dialogue" key is missing.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class DialogueDesignData : DesignData
    {
        public string dialogue;

        protected override  void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            dialogue = jsonRowData.ContainsKey("dialogue") ? jsonRowData["dialogue"].ToString() : string.Empty;
        }
	};	
}
