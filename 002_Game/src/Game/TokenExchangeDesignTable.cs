/*
 * Token exchange table loaded from the "token_exchange" data file. It only sets the file name.
 */
using Game.Form.Row;

namespace Game
{
    namespace Form
    {
        namespace Table
        {
            /// <summary>
            /// С╗цуЅїС║цТЇбУАе
            /// </summary>
            public class TokenExchangeDesignTable : DesignTable<TokenExchangeDesignData>
            {
                public TokenExchangeDesignTable()
                {
                    fileName = "token_exchange";
                }
            }
        }
    }
}
