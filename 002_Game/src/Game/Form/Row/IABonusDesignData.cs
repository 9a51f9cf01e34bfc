/*
 * Describes one bonus row: an interval string, a character and a relationship value, one item with
 * its amount, and up to three attribute id and amount pairs. The int fields go through
 * Convert.ToInt32 when their key exists and default to 0 otherwise. The interval keeps its raw
 * text.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class IABonusDesignData : DesignData
    {
        /// <summary>
        /// Kept as the raw cell text; nothing here parses or validates it, so the code that uses it
        /// decides its format.
        /// </summary>
        public string interval;
        public int charId;
        public int relationship;
        public int itemId;
        public int item_amount;
        public int attrId1;
        public int attrAmount1;
        public int attrId2;
        public int attrAmount2;
        public int attrId3;
        public int attrAmount3;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.interval = jsonRowData.ContainsKey("interval") ? jsonRowData["interval"] : string.Empty;
            this.charId = jsonRowData.ContainsKey("char_id") ? Convert.ToInt32(jsonRowData["char_id"]) : 0;
            this.relationship = jsonRowData.ContainsKey("relationship") ? Convert.ToInt32(jsonRowData["relationship"]) : 0;
            this.itemId = jsonRowData.ContainsKey("item_id") ? Convert.ToInt32(jsonRowData["item_id"]) : 0;
            this.item_amount = jsonRowData.ContainsKey("item_amount") ? Convert.ToInt32(jsonRowData["item_amount"]) : 0;
            // Each attribute pair is read from attr_idN and attr_amountN. A row with no attr_id3
            // or attr_amount3 leaves both attrId3 and attrAmount3 at 0.
            this.attrId1 = jsonRowData.ContainsKey("attr_id1") ? Convert.ToInt32(jsonRowData["attr_id1"]) : 0;
            this.attrAmount1 = jsonRowData.ContainsKey("attr_amount1") ? Convert.ToInt32(jsonRowData["attr_amount1"]) : 0;
            this.attrId2 = jsonRowData.ContainsKey("attr_id2") ? Convert.ToInt32(jsonRowData["attr_id2"]) : 0;
            this.attrAmount2 = jsonRowData.ContainsKey("attr_amount2") ? Convert.ToInt32(jsonRowData["attr_amount2"]) : 0;
            this.attrId3 = jsonRowData.ContainsKey("attr_id3") ? Convert.ToInt32(jsonRowData["attr_id3"]) : 0;
            this.attrAmount3 = jsonRowData.ContainsKey("attr_amount3") ? Convert.ToInt32(jsonRowData["attr_amount3"]) : 0;
        }
    }
}
