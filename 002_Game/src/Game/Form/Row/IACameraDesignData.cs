/*
 * Holds a camera setting per character row: a character id plus x, y and size floats, each 0 when
 * its key is missing.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    [Serializable]
    public class IACameraDesignData : DesignData
    {
        public int charId;
        public float x;
        public float y;
        public float size;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // Only an absent key yields 0. A present but empty char_id cell makes Convert.ToInt32
            // throw FormatException.
            this.charId = jsonRowData.ContainsKey("char_id") ? Convert.ToInt32(jsonRowData["char_id"]) : 0;
            // Floats are parsed with the invariant culture, so "1.5" reads the same on any
            // machine locale.
            this.x = jsonRowData.ContainsKey("x") ? Convert.ToSingle(jsonRowData["x"], CultureInfo.InvariantCulture) : 0f;
            this.y = jsonRowData.ContainsKey("y") ? Convert.ToSingle(jsonRowData["y"], CultureInfo.InvariantCulture) : 0f;
            this.size = jsonRowData.ContainsKey("size") ? Convert.ToSingle(jsonRowData["size"], CultureInfo.InvariantCulture) : 0f;
        }
    }
}
