/*
 * Parses an education scene row: a scene name and three body names, each empty when its key is
 * absent.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [Serializable]
    public class EduSceneDesignData : DesignData
    {
        public string   scene;
        public string   body1;
        public string   body2;
        public string   body3;

        protected override  void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            // All four are stored as strings; ToString on a string value returns the same text.
            scene   = jsonRowData.ContainsKey("scene") ? jsonRowData["scene"].ToString() : string.Empty;
            body1   = jsonRowData.ContainsKey("body1") ? jsonRowData["body1"].ToString() : string.Empty;
            body2   = jsonRowData.ContainsKey("body2") ? jsonRowData["body2"].ToString() : string.Empty;
            body3   = jsonRowData.ContainsKey("body3") ? jsonRowData["body3"].ToString() : string.Empty;
        }
    }
}
