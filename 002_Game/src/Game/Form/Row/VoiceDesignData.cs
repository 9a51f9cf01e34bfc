/*
 * Design row mapping an entry to a voice asset name and a description. Both strings stay empty
 * when their column is missing.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class VoiceDesignData : DesignData
    {
        #region mbmer define
        /// <summary>
        /// Filled from the name_jp column.
        /// </summary>
        public string desc;
        public string voice;
        #endregion

        public VoiceDesignData()
        {
        }

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            desc = jsonRowData.ContainsKey("name_jp") ? jsonRowData["name_jp"].ToString() : string.Empty;
            voice = jsonRowData.ContainsKey("voice") ? jsonRowData["voice"].ToString() : string.Empty;
        }
    }
}
