/*
 * Parses one calendar row: year, week index, week, day, month, a lesson number and a fixed
 * schedule number, each 0 when its key is missing.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
	[Serializable]
    public class DateDesignData : DesignData
    {
        public int year;

        public int weekIndex;

        public int week;

        public int day;
        
        public int month;
        
        public int lesson;

        public int fixedSchedule;

        protected override	void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            year            = GetValueFromJsonRowData(jsonRowData, "year", 0);
            // weekIndex comes from "week_index", and fixedSchedule comes from "fixed_schedule".
            weekIndex       = GetValueFromJsonRowData(jsonRowData, "week_index", 0);
            week            = GetValueFromJsonRowData(jsonRowData, "week", 0);
            day             = GetValueFromJsonRowData(jsonRowData, "day", 0);
            month           = GetValueFromJsonRowData(jsonRowData, "month", 0);
            // lesson is read from the "class" key.
            lesson          = GetValueFromJsonRowData(jsonRowData, "class", 0);
            fixedSchedule   = GetValueFromJsonRowData(jsonRowData, "fixed_schedule", 0);
        }
    }
}
