/*
 * Holds a battle aid item row with a name and three ints: point, point group and attup. Each int
 * is converted with Convert.ToInt32 when present and set to 0 otherwise.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;

    [System.Serializable]
    public class ItemBattleAidDesignData : DesignData
    {
        public string name;
        public int point;
        public int pointGroup;
        public int attup;
        
        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.name = jsonRowData.ContainsKey("name")? jsonRowData["name"] : string.Empty;
            this.point = jsonRowData.ContainsKey("point")? Convert.ToInt32(jsonRowData["point"]) : 0;
            // Read from the point_group key; the other int keys match their field names.
            this.pointGroup = jsonRowData.ContainsKey("point_group") ? Convert.ToInt32(jsonRowData["point_group"]) : 0;
            this.attup = jsonRowData.ContainsKey("attup")? Convert.ToInt32(jsonRowData["attup"]) : 0;
        }
    }
}
