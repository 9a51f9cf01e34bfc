/*
 * Parses one commercial entry: a type, its title, picture and content texts, a start and an end
 * date split into year, month and day, and an order value. Every field comes through
 * GetValueFromJsonRowData, so a missing key gives 0 or an empty string.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
	[Serializable]
    public class CommercialDesignData : DesignData
    {
        public int type;

        public string type_title;
        
        public string type_pic;
        
        public string type_content;
        
        public int start_year;
        
        public int start_month;
        
        public int start_day;
        
        public int end_year;
        
        public int end_month;
        
        public int end_day;

        public int order;
        
        protected override	void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // Numbers are converted with the invariant culture, so "12" parses as 12 on any device
            // locale, while "" or "abc" throws.
            type            = GetValueFromJsonRowData(jsonRowData, "type", 0);
            type_title      = GetValueFromJsonRowData(jsonRowData, "type_title", string.Empty);
            type_pic        = GetValueFromJsonRowData(jsonRowData, "type_pic", string.Empty);
            type_content    = GetValueFromJsonRowData(jsonRowData, "type_content", string.Empty);
            start_year      = GetValueFromJsonRowData(jsonRowData, "start_year", 0);
            start_month     = GetValueFromJsonRowData(jsonRowData, "start_month", 0);
            start_day       = GetValueFromJsonRowData(jsonRowData, "start_day", 0);
            end_year        = GetValueFromJsonRowData(jsonRowData, "end_year", 0);
            end_month       = GetValueFromJsonRowData(jsonRowData, "end_month", 0);
            end_day         = GetValueFromJsonRowData(jsonRowData, "end_day", 0);
            order           = GetValueFromJsonRowData(jsonRowData, "order", 0);
        }
    }
}
