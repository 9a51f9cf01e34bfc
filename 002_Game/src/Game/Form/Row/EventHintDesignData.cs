/*
 * Holds one event hint row: a type, an event id, and time, condition and trigger texts. Each value
 * is read through the shared DesignData helper, with 0 or an empty string passed as its fallback.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;

    [System.Serializable]
    public class EventHintDesignData : DesignData
    {
        public int type;
        public int eventId;
        /// <summary>
        /// time, cond1, cond2, trigger1 and trigger2 are kept as raw cell strings; nothing here
        /// splits or checks their contents.
        /// </summary>
        public string time;
        public string cond1;
        public string cond2;
        public string trigger1;
        public string trigger2;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.type = GetValueFromJsonRowData<int>(jsonRowData, "type", 0);
            this.eventId = GetValueFromJsonRowData<int>(jsonRowData, "event_id", 0);
            this.time = GetValueFromJsonRowData<string>(jsonRowData, "time", string.Empty);
            this.cond1 = GetValueFromJsonRowData<string>(jsonRowData, "cond1", string.Empty);
            this.cond2 = GetValueFromJsonRowData<string>(jsonRowData, "cond2", string.Empty);
            this.trigger1 = GetValueFromJsonRowData<string>(jsonRowData, "trigger1", string.Empty);
            this.trigger2 = GetValueFromJsonRowData<string>(jsonRowData, "trigger2", string.Empty);
        }
    }
}
