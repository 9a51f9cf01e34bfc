/*
 * Design row linking a token to a shop id, an intro id and a banner string. The columns token_id,
 * shop_id, activity_intro and banner are read through GetValueFromJsonRowData, with 0 for a
 * missing int and an empty string for a missing banner.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class TokenExchangeDesignData : DesignData
    {
        #region mbmer define
        public int token;
        public int shopID;
        public int activityIntro;
        public string banner;
        #endregion

        public TokenExchangeDesignData()
        {

        }

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            token = GetValueFromJsonRowData<int>(jsonRowData, "token_id", 0);
            shopID = GetValueFromJsonRowData<int>(jsonRowData, "shop_id", 0);
            activityIntro = GetValueFromJsonRowData<int>(jsonRowData, "activity_intro", 0);
            banner = GetValueFromJsonRowData<string>(jsonRowData, "banner", string.Empty);
        }
    }
}
