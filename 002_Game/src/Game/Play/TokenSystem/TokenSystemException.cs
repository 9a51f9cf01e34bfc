/*
 * Error codes and messages for the token system. They are built from server errnos by
 * TokenSystemRpcRequest.ToException, or from op failures by its Error getter.
 */
using Game.Core.Common;

namespace Game.Play.TokenSystem
{
    public class TokenSystemException : ExceptionBase
    {
        /// <summary>
        /// 16 and 17 cover op timeout and op failure, 32 and 33 cooldown and unknown errors, and 34
        /// to 38 server results.
        /// </summary>
        public const int ERROR_RPC_OP_TIMEOUT = 16;
        public const int ERROR_RPC_OP_ERROR = 17;
        public const int ERROR_RPC_COOLDOWN_NOT_OVER = 32;
        public const int ERROR_RPC_UNKNOWN_ERROR = 33;
        public const int ERROR_RPC_DONT_HAVE_DESIGN_DATA = 34;
        public const int ERROR_RPC_ADD_ITEM_FAILUTE = 35;
        public const int ERROR_RPC_GAVE_REWARD = 36;
        public const int ERROR_RPC_NO_ENABLE_DATA = 37;
        public const int ERROR_RPC_TOKEN_COUNT_NOT_NOT_ENOUGH = 38;

        public TokenSystemException(int no, params object[] args)
            : base(no, args)
        { }
        /// <summary>
        /// Turns a code into text, and codes without a case give an empty string. For the unknown
        /// error, args[0] must unbox to int and prints as four hex digits: 7 gives "RPC unknown
        /// error: (0x0007)".
        /// </summary>
        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case TokenSystemException.ERROR_RPC_COOLDOWN_NOT_OVER:
                    return "RPC cooldown is not over";
                case ERROR_RPC_UNKNOWN_ERROR:
                    return string.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);
                case ERROR_RPC_DONT_HAVE_DESIGN_DATA:
                    return string.Format("Server error : Server don't have this design data.");
                case ERROR_RPC_ADD_ITEM_FAILUTE:
                    return string.Format("Server error : Add item failure.");
                case ERROR_RPC_GAVE_REWARD:
                    return string.Format("Server error : Already gave reward.");
                case ERROR_RPC_NO_ENABLE_DATA:
                    return string.Format("Server error : No enable data.");
                case ERROR_RPC_TOKEN_COUNT_NOT_NOT_ENOUGH:
                    return string.Format("Server error : Token count not enough to get reward.");
                default:
                    return string.Empty;
            }
        }
    }
}
