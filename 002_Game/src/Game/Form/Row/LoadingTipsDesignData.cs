/*
 * Holds one loading tip text per row, read from the "tips" key through the shared DesignData
 * helper with an empty string as its fallback.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;

    [System.Serializable]
    public class LoadingTipsDesignData : DesignData
    {
        public string tips;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.tips = DesignData.GetValueFromJsonRowData<string>(jsonRowData, "tips", string.Empty);
        }
    }
}
