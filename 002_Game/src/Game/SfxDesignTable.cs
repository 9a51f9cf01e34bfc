/*
 * Sound effect table loaded from "sfx". GetBuilderInfo turns a row into a small SfxBuilderInfo
 * holding the file name and an audio type.
 */
using Game.Form.Row;
using Game.Core.Audio;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// жЪ│ТЋѕУ«ЙУ«АУАе
            /// </summary>
            public class SfxDesignTable : DesignTable<SfxDesignData>
            {
                public SfxDesignTable()
                {
                    fileName = "sfx";
                }

                /// <summary>
                /// УДБтљЇжЪ│ТЋѕтѕ░жЪ│ТЋѕС┐АТЂ»уџёТўат░ё
                /// </summary>
                public class SfxBuilderInfo
                {
                    public string fileName;
                    /// <summary>
                    /// GetBuilderInfo leaves this field at Sfx.
                    /// </summary>
                    public AudioType type = AudioType.Sfx;
                }

                public SfxBuilderInfo GetBuilderInfo(int id)
                {
                    // An unknown id gives null. Otherwise each call builds a new object that
                    // copies only the row's file name.
                    if (!IsIDExist(id))
                    {
                        return null;
                    }

                    var data = GetDesignData(id);
                    return new SfxBuilderInfo()
                    {
                        fileName = data.fileName
                    };
                }
            }
        }
    }
}
