/*
 * Holds a mail template row with a subject string and a content string. Both are read through the
 * DesignData helper from the subject and content keys, with empty strings as fallbacks.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;

    [System.Serializable]
    public class MailDesignData : DesignData
    {
        public string subject;
        public string content;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.subject = DesignData.GetValueFromJsonRowData<string>(jsonRowData, "subject", string.Empty);
            this.content = DesignData.GetValueFromJsonRowData<string>(jsonRowData, "content", string.Empty);
        }
    }
}
