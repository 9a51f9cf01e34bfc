/*
 * Mall design table loaded from the "mall" data file. It adds nothing to the DesignTable base
 * class.
 */
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// тЋєтЪјУ«ЙУ«АУАе
            /// </summary>
            public class MallDesignTable : DesignTable<MallDesignData>
            {
                public MallDesignTable()
                {
                    fileName = "mall";
                }
            }
        }
    }
}
