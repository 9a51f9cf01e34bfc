/*
 * Holds one mall entry with these parts: a start date and time split into year, month, day, hour
 * and minute; a duration; a class and a currency type; a first price set of count, sale and drop
 * id; a second price set; a third drop id; and banner texts. GetPrice and GetPrice10 each choose
 * between the sale price and the regular price of one set.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;
    
    [System.Serializable]
    public class MallDesignData : DesignData
    {
        /// <summary>
        /// The start time is kept as separate ints from start_y, start_mon, start_d, start_h and
        /// start_min; nothing here combines them into a date.
        /// </summary>
        public int startY;
        public int startMon;
        public int startD;
        public int startH;
        public int startMin;
        public int duration;
        public int mallClass;
        public int currencyType;
        public int value;
        public int sale;
        public int dropID;
        public int value2;
        public int sale2;
        public int dropID2;
        public int dropID3;
        public string banner;
        public string bannerName;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // bannerName is filled from the name key, and banner from the banner key.
            this.bannerName = jsonRowData.ContainsKey("name") ? jsonRowData["name"] : string.Empty;
            this.banner = jsonRowData.ContainsKey("banner") ? jsonRowData["banner"] : string.Empty;
            this.startY = jsonRowData.ContainsKey("start_y") ? Convert.ToInt32(jsonRowData["start_y"]) : 0;
            this.startMon = jsonRowData.ContainsKey("start_mon") ? Convert.ToInt32(jsonRowData["start_mon"]) : 0;
            this.startD = jsonRowData.ContainsKey("start_d") ? Convert.ToInt32(jsonRowData["start_d"]) : 0;
            this.startH = jsonRowData.ContainsKey("start_h") ? Convert.ToInt32(jsonRowData["start_h"]) : 0;
            this.startMin = jsonRowData.ContainsKey("start_min") ? Convert.ToInt32(jsonRowData["start_min"]) : 0;
            this.duration = jsonRowData.ContainsKey("duration") ? Convert.ToInt32(jsonRowData["duration"]) : 0;
            // Unlike most fields, class, cost, drop_id, drop_id2 and drop_id3 fall back to 1, not
            // 0, when absent. Note that the cost key fills currencyType.
            this.mallClass = jsonRowData.ContainsKey("class") ? Convert.ToInt32(jsonRowData["class"]) : 1;
            this.currencyType = jsonRowData.ContainsKey("cost") ? Convert.ToInt32(jsonRowData["cost"]) : 1;
            // The regular prices come from the count and count2 keys.
            this.value = jsonRowData.ContainsKey("count") ? Convert.ToInt32(jsonRowData["count"]) : 0;
            this.sale = jsonRowData.ContainsKey("sale") ? Convert.ToInt32(jsonRowData["sale"]) : 0;
            this.dropID = jsonRowData.ContainsKey("drop_id") ? Convert.ToInt32(jsonRowData["drop_id"]) : 1;

            this.value2 = jsonRowData.ContainsKey("count2") ? Convert.ToInt32(jsonRowData["count2"]) : 0;
            this.sale2 = jsonRowData.ContainsKey("sale2") ? Convert.ToInt32(jsonRowData["sale2"]) : 0;
            this.dropID2 = jsonRowData.ContainsKey("drop_id2") ? Convert.ToInt32(jsonRowData["drop_id2"]) : 1;

            this.dropID3 = jsonRowData.ContainsKey("drop_id3") ? Convert.ToInt32(jsonRowData["drop_id3"]) : 1;
        }

        /// <summary>
        /// A positive sale wins over the regular price. With sale 80 and count 100 this returns 80;
        /// with sale 0 or below it returns the count value, 100.
        /// </summary>
        public int GetPrice()
        {
            if (this.sale > 0)
            {
                return this.sale;
            }
            return this.value;
        }

        /// <summary>
        /// The same rule applied to the second set. With sale2 90 and count2 950 this returns 90;
        /// with sale2 0 it returns 950.
        /// </summary>
        public int GetPrice10()
        {
            if (this.sale2 > 0)
            {
                return this.sale2;
            }
            return this.value2;
        }
    }
}
