/*
 * Design row pairing a token requirement with a reward: how many of one token are needed, and
 * which item is granted in what count. DetailParseDesignData maps the columns token_id,
 * token_count, item_id and item_count onto the fields through the base GetValueFromJsonRowData
 * helper, each defaulting to 0.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class TokenAchievementDesignData : DesignData
    {
        #region mbmer define
        public int token;
        public int needCount;
        public int rewardItem;
        public int rewardCount;
        #endregion

        public TokenAchievementDesignData()
        {

        }

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            token = GetValueFromJsonRowData<int>(jsonRowData, "token_id", 0);
            needCount = GetValueFromJsonRowData<int>(jsonRowData, "token_count", 0);
            rewardItem = GetValueFromJsonRowData<int>(jsonRowData, "item_id", 0);
            rewardCount = GetValueFromJsonRowData<int>(jsonRowData, "item_count", 0);
        }
    }
}
