/*
 * Mission design table loaded from the "mission" data file. All lookups are inherited from
 * DesignTable.
 */
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// С╗╗тіАУ«ЙУ«АУАе
            /// </summary>
            public class MissionDesignTable : DesignTable<MissionDesignData>
            {
                public MissionDesignTable()
                {
                    fileName = "mission";
                }
            }
        }
    }
}
