/*
 * Value design table loaded from the "value" data file. It has no members of its own.
 */
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// ТЋ░тђ╝УАе
            /// </summary>
            public class ValueDesignTable : DesignTable<ValueDesignData>
            {
                public ValueDesignTable()
                {
                    fileName = "value";
                }
            }
        }
    }
}
