/*
 * Reads one shop listing row: shop id, item id and amount, currency type, token, value, sale,
 * limited and group. Unlike the other numbers, shopID and currentyType fall back to 1 when their
 * cells are absent, and token passes 1 to the helper as its fallback argument.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [System.Serializable]
    public class ShopDesignData : DesignData
    {
        public int shopID;

        public int itemID;

        public int itemAmount;

        public int currentyType;

        public int token;

        public int value;

        public int sale;

        public int limited;

        public int group;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.shopID = jsonRowData.ContainsKey("shop_id") ? Convert.ToInt32(jsonRowData["shop_id"]) : 1;
            // itemID is read from the item column and defaults to 0.
            this.itemID = jsonRowData.ContainsKey("item") ? Convert.ToInt32(jsonRowData["item"]) : 0;
            this.itemAmount = jsonRowData.ContainsKey("item_amount") ? Convert.ToInt32(jsonRowData["item_amount"]) : 0;
            // currentyType is read from the type column.
            this.currentyType = jsonRowData.ContainsKey("type") ? Convert.ToInt32(jsonRowData["type"]) : 1;
            this.token = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "token", 1);
            this.value = jsonRowData.ContainsKey("value") ? Convert.ToInt32(jsonRowData["value"]) : 0;
            this.sale = jsonRowData.ContainsKey("sale") ? Convert.ToInt32(jsonRowData["sale"]) : 0;
            this.limited = jsonRowData.ContainsKey("limited") ? Convert.ToInt32(jsonRowData["limited"]) : 0;
            this.group = DesignData.GetValueFromJsonRowData<int>(jsonRowData, "group", 0);
        }
    }
}
