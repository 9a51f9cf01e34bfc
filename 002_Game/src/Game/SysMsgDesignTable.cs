/*
 * System message table loaded from "sysmsg". GetText returns a message's text, or an empty string
 * when the id has no row.
 */
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// у│╗у╗ЪТХѕТЂ»УАе
            /// </summary>
            public class SysMsgDesignTable : DesignTable<SysMsgDesignData>
            {
                public SysMsgDesignTable()
                {
                    fileName = "sysmsg";
                }

                #region С╗ЦТјњтЅЦуІгТюЅТјЦтЈБ
                public string GetText(int id)
                {
                    SysMsgDesignData sysMsgData = GetDesignData(id);
                    if (sysMsgData == null)
                    {
                        return string.Empty;
                    }
                    return sysMsgData.text;
                }
                #endregion
            }
        }
    }
}
