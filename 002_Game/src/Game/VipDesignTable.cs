/*
 * Design table loaded from the "vip" data file. All lookups are inherited.
 */
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// CIPог╗тѕФУАе
            /// </summary>
            public class VipDesignTable : DesignTable<VipDesignData>
            {
                public VipDesignTable()
                {
                    fileName = "vip";
                }
            }
        }
    }
}
