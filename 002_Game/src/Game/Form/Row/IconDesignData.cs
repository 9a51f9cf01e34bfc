/*
 * Maps one row to a sprite lookup pair: the atlas name from the "atlas" key and the icon name from
 * "icon_name". Each is empty when its key is absent.
 */
namespace Game.Form.Row
{
    using System;
    using System.Collections.Generic;

    [System.Serializable]
    public class IconDesignData : DesignData
    {
        public string atlasName;
        public string iconName;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.atlasName = jsonRowData.ContainsKey("atlas") ? jsonRowData["atlas"] : string.Empty;
            this.iconName = jsonRowData.ContainsKey("icon_name") ? jsonRowData["icon_name"] : string.Empty;
            
        }
    }
}
