/*
 * Design row giving a value a display name and an icon id, read from the value_name and value_icon
 * columns.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class ValueDesignData : DesignData
    {
        #region mbmer define
        public string name;
        public int icon;
        #endregion

        public ValueDesignData()
        {
        }

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            name = jsonRowData.ContainsKey("value_name") ? jsonRowData["value_name"].ToString() : string.Empty;
            // A missing column gives 0, but a present non-numeric entry makes Convert.ToInt32
            // throw.
            icon = jsonRowData.ContainsKey("value_icon") ? Convert.ToInt32(jsonRowData["value_icon"].ToString()) : 0;
        }
    }
}
