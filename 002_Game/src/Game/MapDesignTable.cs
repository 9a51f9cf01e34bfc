/*
 * Map table loaded from "map", plus a lookup that returns the tip text for a map's enabled or
 * disabled state.
 */
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// тю░тЏЙУ«ЙУ«АУАе
            /// </summary>
            public class MapDesignTable : DesignTable<MapDesignData>
            {
                public MapDesignTable()
                {
                    fileName = "map";
                }

                public string GetTips(int id, bool enable)
                {
                    MapDesignData data = GetDesignData(id);
                    // A missing row gives an empty string instead of null. Otherwise the flag
                    // picks enableTips or disableTips.
                    return (data == null) ? string.Empty : (enable ? data.enableTips : data.disableTips);
                }
            }
        }
    }
}
