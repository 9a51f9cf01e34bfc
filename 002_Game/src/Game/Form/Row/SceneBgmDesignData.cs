/*
 * Maps one table row to a scene name and a background music id. The name is empty and the id is
 * zero when the scene_name or bgm_id cell is absent.
 */
using System;
using System.Collections.Generic;

namespace Game.Form.Row
{
    [System.Serializable]
    public class SceneBgmDesignData : DesignData
    {
        public string sceneName;
        public int bgmId;

        protected override void DetailParseDesignData(Dictionary<string, string> jsonRowData, string fileName)
        {
            this.sceneName = jsonRowData.ContainsKey("scene_name") ? jsonRowData["scene_name"] : string.Empty;
            this.bgmId = jsonRowData.ContainsKey("bgm_id") ? Convert.ToInt32(jsonRowData["bgm_id"]) : 0;
        }
    }
}
