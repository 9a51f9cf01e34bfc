/*
 * Holds a lesson row with these parts: name and level icon; energy, gold and item costs; fatigue;
 * the next lesson id; two factor entries and a success entry, each with two values; and ten
 * attribute slots. The parse override reads the single-value fields first. It then loops i from 1
 * to 10, building a LessonAttribute from the keys optionN, minN and maxN. GetAttribute, GetMin and
 * GetMax read those slots with a 1-based index and return 0 for any index outside 1 to the array
 * length.
 */
namespace Game.Form.Row
{
    using Game.Form;
    using System;
    using System.Collections.Generic;

    [System.Serializable]
    public class LessonDesignData : DesignData
    {
        public string name;
        public int levelIcon;
        public int energyCost;
        public int moneyCost;
        public int itemId;
        public int itemCost;
        public int fatigue;
        public int nextLesson;
        public int firstFac;
        public int firstFacV1;
        public int firstFacV2;
        public int secondFac;
        public int secondFacV1;
        public int secondFacV2;
        public int successEq;
        public int successV1;
        public int successV2;
        /// <summary>
        /// Ten slots are allocated up front, and all of them are null until parsing runs. Parsing
        /// puts a new LessonAttribute in every slot, so none is null afterwards.
        /// </summary>
        public LessonDesignData.LessonAttribute[] attributes = new LessonDesignData.LessonAttribute[10];

        public int GetAttribute(int idx)
        {
            // The index is 1-based: idx 1 reads attributes[0] and idx 10 reads attributes[9],
            // while 0, negatives and 11 return 0. Call this only after parsing, since before that
            // the slots are null.
            if ((idx <= 0) || (idx > this.attributes.Length))
            {
                return 0;
            }
            return this.attributes[idx - 1].id;
        }

        public int GetMax(int idx)
        {
            // Same 1-based bounds as GetAttribute; GetMax(2) returns the value read from max2.
            if ((idx <= 0) || (idx > this.attributes.Length))
            {
                return 0;
            }
            return this.attributes[idx - 1].max;
        }

        public int GetMin(int idx)
        {
            // Same bounds again; GetMin(2) returns the value read from min2, and GetMin(0) returns
            // 0.
            if ((idx <= 0) || (idx > this.attributes.Length))
            {
                return 0;
            }
            return this.attributes[idx - 1].min;
        }

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.name = jsonRowData.ContainsKey("name") ? jsonRowData["name"] : string.Empty;
            this.levelIcon = jsonRowData.ContainsKey("level_icon") ? Convert.ToInt32(jsonRowData["level_icon"]) : 0;
            // From here the field names differ from the keys: energy fills energyCost, gold fills
            // moneyCost, item fills itemId and item_num fills itemCost.
            this.energyCost = jsonRowData.ContainsKey("energy") ? Convert.ToInt32(jsonRowData["energy"]) : 0;
            this.moneyCost = jsonRowData.ContainsKey("gold") ? Convert.ToInt32(jsonRowData["gold"]) : 0;
            this.itemId = jsonRowData.ContainsKey("item") ? Convert.ToInt32(jsonRowData["item"]) : 0;
            this.itemCost = jsonRowData.ContainsKey("item_num") ? Convert.ToInt32(jsonRowData["item_num"]) : 0;
            this.fatigue = jsonRowData.ContainsKey("fatigue") ? Convert.ToInt32(jsonRowData["fatigue"]) : 0;
            this.nextLesson = jsonRowData.ContainsKey("next_lesson") ? Convert.ToInt32(jsonRowData["next_lesson"]) : 0;
            this.firstFac = jsonRowData.ContainsKey("first_fac") ? Convert.ToInt32(jsonRowData["first_fac"]) : 0;
            this.firstFacV1 = jsonRowData.ContainsKey("first_fac_v1") ? Convert.ToInt32(jsonRowData["first_fac_v1"]) : 0;
            this.firstFacV2 = jsonRowData.ContainsKey("first_fac_v2") ? Convert.ToInt32(jsonRowData["first_fac_v2"]) : 0;
            this.secondFac = jsonRowData.ContainsKey("second_fac") ? Convert.ToInt32(jsonRowData["second_fac"]) : 0;
            this.secondFacV1 = jsonRowData.ContainsKey("second_fac_v1") ? Convert.ToInt32(jsonRowData["second_fac_v1"]) : 0;
            this.secondFacV2 = jsonRowData.ContainsKey("second_fac_v2") ? Convert.ToInt32(jsonRowData["second_fac_v2"]) : 0;
            // The success entry comes from the keys suc, suc_v1 and suc_v2.
            this.successEq = jsonRowData.ContainsKey("suc") ? Convert.ToInt32(jsonRowData["suc"]) : 0;
            this.successV1 = jsonRowData.ContainsKey("suc_v1") ? Convert.ToInt32(jsonRowData["suc_v1"]) : 0;
            this.successV2 = jsonRowData.ContainsKey("suc_v2") ? Convert.ToInt32(jsonRowData["suc_v2"]) : 0;

            // The loop counts from 1 to 10 to match the key suffixes and stores each result at i -
            // 1. For i = 3 it reads option3, min3 and max3 into attributes[2].
            for (int i = 1; i <= 10; ++i)
            {
                string optionKey = string.Format("option{0}", i.ToString());
                string minKey = string.Format("min{0}", i.ToString());
                string maxKey = string.Format("max{0}", i.ToString());
                // A new attribute starts with id, min and max all at 0. A key missing from the row
                // leaves only that part at 0, and the other keys are still read.
                LessonAttribute attribute = new LessonAttribute();

                if (jsonRowData.ContainsKey(optionKey))
                {
                    attribute.id = Convert.ToInt32(jsonRowData[optionKey]);
                }
                if (jsonRowData.ContainsKey(minKey))
                {
                    attribute.min = Convert.ToInt32(jsonRowData[minKey]);
                }
                if (jsonRowData.ContainsKey(maxKey))
                {
                    attribute.max = Convert.ToInt32(jsonRowData[maxKey]);
                }

                this.attributes[i - 1] = attribute;
            }
        }

        /// <summary>
        /// One attribute slot: an attribute id with the min and max read from the matching minN and
        /// maxN keys.
        /// </summary>
        [System.Serializable]
        public class LessonAttribute
        {
            public int id;
            public int max;
            public int min;
        }
    }
}
