/*
 * Parses one character row: names, gender, default clothes ids for avg and sd, avg model parts,
 * battle body, icon and profile strings. All fields go through GetValueFromJsonRowData, so absent
 * keys give 0 or an empty string and present ones are converted with the invariant culture.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class CharacterDesignData : DesignData
    {
        public string fullName;
        public string shortName;
        public int	gender;
        public int	avgdefaultClothes;
        public int  sdDefaultClothes;
        public int  avgType;
        public string avgModelName;
        public string avgHair;
        public string avgFace;
        public string batBody;
        public int	icon;
        public string birthday;
        public string tall;
        public string measurements;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // The full name comes from "chaname1" and the short name from "chaname2".
            fullName            = GetValueFromJsonRowData(jsonRowData, "chaname1", string.Empty);
            shortName           = GetValueFromJsonRowData(jsonRowData, "chaname2", string.Empty);
            gender              = GetValueFromJsonRowData(jsonRowData, "gender", 0);
            // avgdefaultClothes reads "clothes" and sdDefaultClothes reads "sdclothes"; both are 0
            // when absent.
            avgdefaultClothes   = GetValueFromJsonRowData(jsonRowData, "clothes", 0);
            sdDefaultClothes    = GetValueFromJsonRowData(jsonRowData, "sdclothes", 0);
            avgType             = GetValueFromJsonRowData(jsonRowData, "avg_model_type", 0);
            avgModelName        = GetValueFromJsonRowData(jsonRowData, "avg_model_name", string.Empty);
            avgHair             = GetValueFromJsonRowData(jsonRowData, "avg_hair", string.Empty);
            avgFace             = GetValueFromJsonRowData(jsonRowData, "avg_face", string.Empty);
            batBody             = GetValueFromJsonRowData(jsonRowData, "bat_body", string.Empty);
            icon                = GetValueFromJsonRowData(jsonRowData, "icon", 0);
            // birthday, height ("tall") and measurements are kept as raw strings, not parsed into
            // numbers.
            birthday            = GetValueFromJsonRowData(jsonRowData, "birthday", string.Empty);
            tall                = GetValueFromJsonRowData(jsonRowData, "tall", string.Empty);
            measurements        = GetValueFromJsonRowData(jsonRowData, "measurements", string.Empty);
        }
    }
}
