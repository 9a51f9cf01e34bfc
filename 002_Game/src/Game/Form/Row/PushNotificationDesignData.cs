/*
 * Maps one table row onto a scheduled push notification record. The record holds a type, separate
 * year, month, day, hour and minute parts, one extra integer v1, and the tittle and message text.
 * Every field is read through the base class helper GetValueFromJsonRowData, which is passed zero
 * or an empty string as the last argument.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [System.Serializable]
    public class PushNotificationDesignData : DesignData
    {
        public int type;
        public int year;
        public int month;
        public int day;
        public int hour;
        public int minute;
        public int v1;
        public string tittle;
        public string message;
        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.type = GetValueFromJsonRowData<int>(jsonRowData, "type", 0);
            this.year = GetValueFromJsonRowData<int>(jsonRowData, "year", 0);
            this.month = GetValueFromJsonRowData<int>(jsonRowData, "month", 0);
            this.day = GetValueFromJsonRowData<int>(jsonRowData, "day", 0);
            this.hour = GetValueFromJsonRowData<int>(jsonRowData, "hour", 0);
            this.minute = GetValueFromJsonRowData<int>(jsonRowData, "minute", 0);
            this.v1 = GetValueFromJsonRowData<int>(jsonRowData, "v1", 0);
            // The key is spelled tittle, the same as the field, so the table column must use that
            // spelling for the text to be read.
            this.tittle = GetValueFromJsonRowData<string>(jsonRowData, "tittle", string.Empty);
            this.message = GetValueFromJsonRowData<string>(jsonRowData, "message", string.Empty);
        }
    }
}
