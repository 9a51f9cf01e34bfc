/*
 * Shop design table loaded from the "shop" data file. All lookups are inherited from DesignTable.
 */
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// тЋєт║ЌУ«ЙУ«АУАе
            /// </summary>
            public class ShopDesignTable : DesignTable<ShopDesignData>
            {
                public ShopDesignTable()
                {
                    fileName = "shop";
                }
            }
        }
    }
}
