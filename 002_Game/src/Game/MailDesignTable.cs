/*
 * Mail design table loaded from the "mail" data file. Every lookup comes from the DesignTable base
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
            /// жѓ«С╗ХУ«ЙУ«АУАе
            /// </summary>
            public class MailDesignTable : DesignTable<MailDesignData>
            {
                public MailDesignTable()
                {
                    fileName = "mail";
                }
            }
        }
    }
}
