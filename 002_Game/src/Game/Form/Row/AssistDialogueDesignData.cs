/*
 * Parses a row linking a character, an assist, a dialogue and a voice by id.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class AssistDialogueDesignData : DesignData
    {
        public int chara;
        public int assist;
        public int dialogue;
        public int voice;

        protected override  void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // Each field is read from its "...ID" key. A missing key gives 0, while a present but
            // non-numeric value makes Convert.ToInt32 throw.
            chara       = jsonRowData.ContainsKey("charID") ? Convert.ToInt32(jsonRowData["charID"]) : 0;
            assist      = jsonRowData.ContainsKey("assistID") ? Convert.ToInt32(jsonRowData["assistID"]) : 0;
            dialogue    = jsonRowData.ContainsKey("dialogueID") ? Convert.ToInt32(jsonRowData["dialogueID"]) : 0;
            voice       = jsonRowData.ContainsKey("voiceID") ? Convert.ToInt32(jsonRowData["voiceID"]) : 0;
        }
	};
}
