/*
 * Holds one event row taken from string key/value pairs: a priority, a day window, up to three
 * attribute checks and a description text. Each check is stored as an attribute, a comparison code
 * and a value. Every field is copied through the shared DesignData helper, with 0 or an empty
 * string passed as its fallback.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;

    [System.Serializable]
    public class EventDesignData : DesignData
    {
        public int prio;
        public int dayBegin;
        public int dayEnd;
        /// <summary>
        /// First of three condition triples. The row keys are c_attrN, c_attrN_cmp and c_attrN_val,
        /// so in the keys the _cmp suffix comes after the number, while the field name puts Cmp
        /// before it.
        /// </summary>
        public int cAttr1;
        public int cAttrCmp1;
        public int cAttrVal1;
        public int cAttr2;
        public int cAttrCmp2;
        public int cAttrVal2;
        public int cAttr3;
        public int cAttrCmp3;
        public int cAttrVal3;
        public string desc;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.prio = GetValueFromJsonRowData<int>(jsonRowData, "prio", 0);
            this.dayBegin = GetValueFromJsonRowData<int>(jsonRowData, "day_begin", 0);
            this.dayEnd = GetValueFromJsonRowData<int>(jsonRowData, "day_end", 0);
            this.cAttr1 = GetValueFromJsonRowData<int>(jsonRowData, "c_attr1", 0);
            this.cAttrCmp1 = GetValueFromJsonRowData<int>(jsonRowData, "c_attr1_cmp", 0);
            this.cAttrVal1 = GetValueFromJsonRowData<int>(jsonRowData, "c_attr1_val", 0);
            this.cAttr2 = GetValueFromJsonRowData<int>(jsonRowData, "c_attr2", 0);
            this.cAttrCmp2 = GetValueFromJsonRowData<int>(jsonRowData, "c_attr2_cmp", 0);
            this.cAttrVal2 = GetValueFromJsonRowData<int>(jsonRowData, "c_attr2_val", 0);
            this.cAttr3 = GetValueFromJsonRowData<int>(jsonRowData, "c_attr3", 0);
            this.cAttrCmp3 = GetValueFromJsonRowData<int>(jsonRowData, "c_attr3_cmp", 0);
            this.cAttrVal3 = GetValueFromJsonRowData<int>(jsonRowData, "c_attr3_val", 0);
            this.desc = GetValueFromJsonRowData<string>(jsonRowData, "desc", string.Empty);
        }
    }
}
