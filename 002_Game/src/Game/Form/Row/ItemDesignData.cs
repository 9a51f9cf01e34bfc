/*
 * Holds one item row: type and foreign id; name, model and material strings; an icon id; capacity,
 * rarity, level and evolve limits; refine group; cost; combat stats; mount type; a case code;
 * three generic values; and a description. String fields copy the cell text or become empty. Int
 * fields use Convert.ToInt32 or become 0. The parse order differs from the field order, with
 * mount_type read near the end. Each assignment is independent, so the order does not change the
 * result.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;

    [System.Serializable]
    public class ItemDesignData : DesignData
    {
        public int type;
        public int foreignId;
        public string name;
        public string model;
        public string material;
        /// <summary>
        /// An id rather than a name: an int read from the icon key.
        /// </summary>
        public int icon;
        public int capacity;
        public int rare;
        public int maxLevel;
        public int evolveMax;
        public int refineGroup;
        public int cost;
        public int attack;
        public int hit;
        public int dodge;
        public int luck;
        public int mountType;
        /// <summary>
        /// Filled from the row key "case". The field needs a different name because case is a C#
        /// keyword.
        /// </summary>
        public int itemCase;
        /// <summary>
        /// v1 to v3 come from the keys v1 to v3, and this class attaches no meaning to them.
        /// </summary>
        public int v1;
        public int v2;
        public int v3;
        public string description;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.type = jsonRowData.ContainsKey("type") ? Convert.ToInt32(jsonRowData["type"]) : 0;
            this.foreignId = jsonRowData.ContainsKey("foreign_id") ? Convert.ToInt32(jsonRowData["foreign_id"]) : 0;
            // String cells are copied as is. A present but empty cell stays empty, and only an
            // absent key becomes string.Empty.
            this.name = jsonRowData.ContainsKey("name") ? jsonRowData["name"] : string.Empty;
            this.model = jsonRowData.ContainsKey("model") ? jsonRowData["model"] : string.Empty;
            this.material = jsonRowData.ContainsKey("material") ? jsonRowData["material"] : string.Empty;
            this.icon = jsonRowData.ContainsKey("icon") ? Convert.ToInt32(jsonRowData["icon"]) : 0;
            this.capacity = jsonRowData.ContainsKey("capacity") ? Convert.ToInt32(jsonRowData["capacity"]) : 0;
            this.rare = jsonRowData.ContainsKey("rare") ? Convert.ToInt32(jsonRowData["rare"]) : 0;
            this.maxLevel = jsonRowData.ContainsKey("max_level") ? Convert.ToInt32(jsonRowData["max_level"]) : 0;
            this.evolveMax = jsonRowData.ContainsKey("evolve_max") ? Convert.ToInt32(jsonRowData["evolve_max"]) : 0;
            this.refineGroup = jsonRowData.ContainsKey("refine_group") ? Convert.ToInt32(jsonRowData["refine_group"]) : 0;
            this.cost = jsonRowData.ContainsKey("cost") ? Convert.ToInt32(jsonRowData["cost"]) : 0;
            this.attack = jsonRowData.ContainsKey("attack") ? Convert.ToInt32(jsonRowData["attack"]) : 0;
            this.hit = jsonRowData.ContainsKey("hit") ? Convert.ToInt32(jsonRowData["hit"]) : 0;
            this.dodge = jsonRowData.ContainsKey("dodge") ? Convert.ToInt32(jsonRowData["dodge"]) : 0;
            this.luck = jsonRowData.ContainsKey("luck") ? Convert.ToInt32(jsonRowData["luck"]) : 0;
            this.itemCase = jsonRowData.ContainsKey("case") ? Convert.ToInt32(jsonRowData["case"]) : 0;
            this.v1 = jsonRowData.ContainsKey("v1") ? Convert.ToInt32(jsonRowData["v1"]) : 0;
            this.v2 = jsonRowData.ContainsKey("v2") ? Convert.ToInt32(jsonRowData["v2"]) : 0;
            this.v3 = jsonRowData.ContainsKey("v3") ? Convert.ToInt32(jsonRowData["v3"]) : 0;
            this.mountType = jsonRowData.ContainsKey("mount_type") ? Convert.ToInt32(jsonRowData["mount_type"]) : 0;
            this.description = jsonRowData.ContainsKey("description")? jsonRowData["description"] : string.Empty;
        }
    }
}
