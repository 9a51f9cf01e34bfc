/*
 * Parses one enemy row: name, icon, combat stats, growth settings, mount type, three assist ids, a
 * scene number and k_, h_ and w_ model/material names. Most fields use ContainsKey with
 * Convert.ToInt32, while the growth settings go through GetValueFromJsonRowData; both give 0 or an
 * empty string when a key is absent.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class EnemyDesignData : DesignData
    {
        public string name;
        public int    icon;
        public int    attack;
        public int    precision;
        public int    dodge;
        public int    luck;
        public int    overVal;
        public int    intervalVal;
        /// <summary>
        /// Growth factor, parsed with the invariant culture so "1.5" reads the same on every
        /// locale.
        /// </summary>
        public float  multiple;
        public int    mount_type;
        public int    assist1;
        public int    assist2;
        public int    assist3;
        public int    scene;
        public string k_model;
        public string k_material;
        public string h_model;
        public string h_material;
        public string w_model;
        public string w_material;

        public EnemyDesignData()
        { }

        /// <summary>
        /// True only when all three growth settings are positive. For example, overVal 10,
        /// intervalVal 5 and multiple 1.5 give true, but any of them at 0, as when its key is
        /// missing, gives false.
        /// </summary>
        public bool IsGrow()
        {
            return overVal > 0 && intervalVal > 0 && multiple > 0f;
        }

        protected override  void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            name        = jsonRowData.ContainsKey("name")         ? jsonRowData["name"]           : string.Empty;
            icon        = jsonRowData.ContainsKey("icon")         ? Convert.ToInt32(jsonRowData["icon"])         : 0;
            attack      = jsonRowData.ContainsKey("attack")       ? Convert.ToInt32(jsonRowData["attack"])       : 0;
            precision   = jsonRowData.ContainsKey("precision")    ? Convert.ToInt32(jsonRowData["precision"])    : 0;
            dodge       = jsonRowData.ContainsKey("dodge")        ? Convert.ToInt32(jsonRowData["dodge"])        : 0;
            luck        = jsonRowData.ContainsKey("luck")         ? Convert.ToInt32(jsonRowData["luck"])         : 0;
            // overVal reads "over_val" and intervalVal reads "interval_val".
            overVal     = GetValueFromJsonRowData(jsonRowData, "over_val", 0);
            intervalVal = GetValueFromJsonRowData(jsonRowData, "interval_val", 0);
            multiple    = GetValueFromJsonRowData(jsonRowData, "multiple", 0f);
            mount_type  = jsonRowData.ContainsKey("mount_type")   ? Convert.ToInt32(jsonRowData["mount_type"])   : 0;
            assist1     = jsonRowData.ContainsKey("assist1")      ? Convert.ToInt32(jsonRowData["assist1"])      : 0;
            assist2     = jsonRowData.ContainsKey("assist2")      ? Convert.ToInt32(jsonRowData["assist2"])      : 0;
            assist3     = jsonRowData.ContainsKey("assist3")      ? Convert.ToInt32(jsonRowData["assist3"])      : 0;
            // scene is stored as an integer here, not as a name.
            scene       = jsonRowData.ContainsKey("scene")        ? Convert.ToInt32(jsonRowData["scene"])        : 0;
            // Each model/material pair shares its k_, h_ or w_ prefix; missing names stay empty.
            k_model     = jsonRowData.ContainsKey("k_model")      ? jsonRowData["k_model"]        : string.Empty;
            k_material  = jsonRowData.ContainsKey("k_material")   ? jsonRowData["k_material"]     : string.Empty;
            h_model     = jsonRowData.ContainsKey("h_model")      ? jsonRowData["h_model"]        : string.Empty;
            h_material  = jsonRowData.ContainsKey("h_material")   ? jsonRowData["h_material"]     : string.Empty;
            w_model     = jsonRowData.ContainsKey("w_model")      ? jsonRowData["w_model"]        : string.Empty;
            w_material  = jsonRowData.ContainsKey("w_material")   ? jsonRowData["w_material"]     : string.Empty;
        }
    }
}
