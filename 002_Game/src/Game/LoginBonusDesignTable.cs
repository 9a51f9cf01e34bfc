/*
 * Login reward table read from "login_group". Each row ties a group id and a day count to an item
 * id and an amount. Both lookups scan the rows in GetAllID order and return the first row that
 * matches both values, or 0 when none does.
 */
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// уЎ╗тИизЦЌУ«ЙУ«АУАе
            /// </summary>
            public class LoginBonusDesignTable : DesignTable<LoginBonusDesignData>
            {
                public LoginBonusDesignTable()
                {
                    fileName = "login_group";
                }

                /// <summary>
                /// Full linear scan. A caller that needs both item and amount scans the table
                /// twice.
                /// </summary>
                public int GetItemId(int groupId, int days)
                {
                    var ids = GetAllID();
                    foreach(var id in ids)
                    {
                        var data = GetDesignData(id);
                        if (data.groupId == groupId && data.days == days)
                        {
                            return data.itemId;
                        }
                    }
                    // 0 means no row matches this group and day.
                    return 0;
                }

                public int GetItemAmount(int groupId, int days)
                {
                    var ids = GetAllID();
                    foreach (var id in ids)
                    {
                        var data = GetDesignData(id);
                        if (data.groupId == groupId && data.days == days)
                        {
                            return data.amount;
                        }
                    }
                    return 0;
                }
            }
        }
    }
}
