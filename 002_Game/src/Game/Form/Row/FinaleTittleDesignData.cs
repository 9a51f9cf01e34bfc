/*
 * Holds one title text per row, read from the "tittle" key through the shared DesignData helper
 * with an empty string as its fallback.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;

    [System.Serializable]
    public class FinaleTittleDesignData : DesignData
    {
        public string tittle;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.tittle = DesignData.GetValueFromJsonRowData<string>(jsonRowData, "tittle", string.Empty);
        }
    }
}
