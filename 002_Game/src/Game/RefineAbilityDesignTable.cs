/*
 * Design table backed by the "refine_ability" data file. It only sets the file name; everything
 * else is inherited.
 */
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// Т┤Ќу╗ЃУ«ЙУ«АУАе
            /// </summary>
            public class RefineAbilityDesignTable : DesignTable<RefineAbilityDesignData>
            {
                public RefineAbilityDesignTable()
                {
                    fileName = "refine_ability";
                }
            }
        }
    }
}
