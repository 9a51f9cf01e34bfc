/*
 * Design table backed by the "refineother" data file. It only sets the file name; everything else
 * is inherited.
 */
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// ТЦ╣у╗ЃСИџжЎёУ«ЙУ«АУАе
            /// </summary>
            public class RefineOtherDesignTable : DesignTable<RefineOtherDesignData>
            {
                public RefineOtherDesignTable()
                {
                    fileName = "refineother";
                }
            }
        }
    }
}
