/*
 * Parses one clothing row: the owning character id, a description, model and cloth names, a skirt
 * flag and sd model, hair and face names.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class ClothDesignData : DesignData
    {
        public int charID;

        public string desc;

        public string model;

        public string cloth;

        public bool skirt;

        public string sdModel;

        public string sdHair;

        public string sdFace;

        protected override	void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            charID  = jsonRowData.ContainsKey("char") ? Convert.ToInt32(jsonRowData["char"]) : 0;
            desc    = jsonRowData.ContainsKey("desc") ? jsonRowData["desc"] : string.Empty;
            model   = jsonRowData.ContainsKey("model") ? jsonRowData["model"] : string.Empty;
            cloth   = jsonRowData.ContainsKey("cloth") ? jsonRowData["cloth"] : string.Empty;
            if (jsonRowData.ContainsKey("skirt"))
            {
                // Only positive numbers count as a skirt: "1" is true, while "0" and "-1" are
                // false. The ToBoolean conversions in other rows would treat any nonzero value as
                // true.
                skirt   = Convert.ToInt32(jsonRowData["skirt"]) > 0 ? true : false;
            }
            else
            {
                skirt   = false;
            }

            // The sd fields read the "sdx_" keys and default to empty strings.
            sdModel = GetValueFromJsonRowData(jsonRowData, "sdx_model", string.Empty);
            sdHair = GetValueFromJsonRowData(jsonRowData, "sdx_hair", string.Empty);
            sdFace = GetValueFromJsonRowData(jsonRowData, "sdx_face", string.Empty);
        }
    };
}
