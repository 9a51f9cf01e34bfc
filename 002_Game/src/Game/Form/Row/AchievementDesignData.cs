/*
 * Parses one achievement row: type, texts, parent link, open flag and owning character, plus a
 * nested reward record filled from the "r_" keys. Missing keys fall back to defaults, and every
 * number defaults to zero.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    using Achv = Game.Play.Achievement;
    [Serializable]
    public class AchievementDesignData : DesignData
    {
        [Serializable]
        public class AchievementDesignRewardData
        {
            public int Point;
            public int ItemID;
            public int ItemCount;
            public int UnlockCharacterID;
            public int UnlockCGID;
            public int UnlockSDSkinID;
        };

        public Achv.GroupTypes Type;
        public string Name;
        public string Description;
        public int ParentID;
        public bool DefaultOpen;
        public int CharacterID;
        public AchievementDesignRewardData Reward;
        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // The integer is cast to GroupTypes as is; a missing key gives the value 0.
            Type            = (Achv.GroupTypes)GetValueFromJsonRowData(jsonRowData, "type", 0);
            Name            = GetValueFromJsonRowData(jsonRowData, "name", "Untitled Achievement");
            Description     = GetValueFromJsonRowData(jsonRowData, "desc", "Empty Description");
            ParentID        = GetValueFromJsonRowData(jsonRowData, "parent", 0);
            // Convert.ToBoolean on an int is true for any nonzero value, so "1" or "2" opens it
            // and "0" or a missing key does not.
            DefaultOpen     = Convert.ToBoolean(GetValueFromJsonRowData(jsonRowData, "open", 0));
            CharacterID     = GetValueFromJsonRowData(jsonRowData, "char", 0);
            // Reward is created even when no reward keys exist, so readers get zeros rather than
            // null.
            Reward          = new AchievementDesignRewardData
            {
                Point               = GetValueFromJsonRowData(jsonRowData, "r_point", 0),
                ItemID              = GetValueFromJsonRowData(jsonRowData, "r_item", 0),
                ItemCount           = GetValueFromJsonRowData(jsonRowData, "r_item_val", 0),
                UnlockCharacterID   = GetValueFromJsonRowData(jsonRowData, "r_char", 0),
                UnlockCGID          = GetValueFromJsonRowData(jsonRowData, "r_cg", 0),
                UnlockSDSkinID      = GetValueFromJsonRowData(jsonRowData, "r_skin", 0),
            };
        }
    }
}
