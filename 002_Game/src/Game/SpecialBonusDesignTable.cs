/*
 * Special bonus design table loaded from the "special_bonus" data file. It only names the file.
 */
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// уЅ╣Т«іУЇритЦќтіператЏеУАе
            /// </summary>
            public class SpecialBonusDesignTable : DesignTable<SpecialBonusDesignData>
            {
                public SpecialBonusDesignTable()
                {
                    fileName = "special_bonus";
                }
            }
        }
    }
}
