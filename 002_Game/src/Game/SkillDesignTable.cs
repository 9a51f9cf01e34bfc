/*
 * Skill design table loaded from the "skill" data file. It adds no members of its own.
 */
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// ТіђУЃйУ«ЙУ«АУАе
            /// </summary>
            public class SkillDesignTable : DesignTable<SkillDesignData>
            {
                public SkillDesignTable()
                {
                    fileName = "skill";
                }
            }
        }
    }
}
