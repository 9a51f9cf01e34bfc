/*
 * Holds a level row with the experience value from the "experience" key and a mail id from the
 * "mail" key. Each is 0 when its key is missing.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;

    [System.Serializable]
    public class LevelDesignData : DesignData
    {
        public int exp;
        public int mailId;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.exp = jsonRowData.ContainsKey("experience") ? Convert.ToInt32(jsonRowData["experience"]) : 0;
            this.mailId = jsonRowData.ContainsKey("mail") ? Convert.ToInt32(jsonRowData["mail"]) : 0;
        }
    }
}
