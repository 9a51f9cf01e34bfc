/*
 * Parses one album entry: numeric type, gold, character and CG ids, plus the atlas and sprite
 * names of its small image.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
	[Serializable]
	public class AlbumDesignData : DesignData
    {
        public int      type;
        public int      gold;
        public int      charId;
        public int      cgId;

        public string   smallAtlas;
        public string   smallSprite;

        protected override  void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
           type         = GetValueFromJsonRowData(jsonRowData, "type", 0);
           gold         = GetValueFromJsonRowData(jsonRowData, "gold", 0); 
           charId       = GetValueFromJsonRowData(jsonRowData, "char", 0);
           cgId         = GetValueFromJsonRowData(jsonRowData, "cg_id", 0);

           // Both names fall back to empty strings when their "cg_small_" keys are absent.
           smallAtlas   = GetValueFromJsonRowData(jsonRowData, "cg_small_atlas", string.Empty);
           smallSprite  = GetValueFromJsonRowData(jsonRowData, "cg_small_sprite", string.Empty);
        }
    };
}
