/*
 * Scene BGM table loaded from "scene_bgm", with lookup by scene name. The name-to-id index
 * _sceneMap is built from designMap on the first indexer call. It is never rebuilt afterwards.
 */
using System.Collections.Generic;

using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// тю║ТЎ»BgmУ«ЙУ«АУАе
            /// </summary>
            public class SceneBgmDesignTable : DesignTable<SceneBgmDesignData>
            {
                public SceneBgmDesignTable()
                {
                    fileName = "scene_bgm";
                }

                #region С╗ЦТјњтЅЦуІгТюЅТјЦтЈБ
                /// <summary>
                /// Maps a scene name to its row id. It is null until the first lookup.
                /// </summary>
                private Dictionary<string, int> _sceneMap;

                private void InitSceneMap()
                {
                    // The map is created before the designMap check, so a missing designMap leaves
                    // an empty map that later lookups keep using.
                    _sceneMap = new Dictionary<string, int>();
                    if (designMap == null)
                    {
                        return;
                    }
                    foreach (int key in designMap.Keys)
                    {
                        SceneBgmDesignData data = (SceneBgmDesignData)designMap[key];
                        // When scene names repeat, the first row met in key enumeration wins and
                        // the later ones are ignored.
                        if (!_sceneMap.ContainsKey(data.sceneName))
                        {
                            _sceneMap.Add(data.sceneName, data.id);
                        }
                    }
                }

                public SceneBgmDesignData this[string sceneName]
                {
                    get
                    {
                        if (_sceneMap == null)
                        {
                            InitSceneMap();
                        }
                        if (_sceneMap.ContainsKey(sceneName))
                        {
                            return GetDesignData(_sceneMap[sceneName]);
                        }
                        // An unknown scene name gives null.
                        return null;
                    }
                }
                #endregion
            }
        }
    }
}
