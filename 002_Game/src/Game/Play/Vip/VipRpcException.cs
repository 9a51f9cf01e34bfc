/*
 * Error codes and message text for VIP requests.
 */
using Game.Core.Common;

namespace Game.Play.Vip
{
    public sealed class VipRpcException : ExceptionBase
    {
        /// <summary>
        /// 16 and 17 are op timeout and op failure, 32 to 34 client-side errors, and 49 to 52
        /// server results.
        /// </summary>
        public const int ERROR_RPC_OP_TIMEOUT = 16;
        public const int ERROR_RPC_OP_ERROR = 17;
        public const int ERROR_RPC_COOLDOWN_NOT_OVER = 32;
        public const int ERROR_RPC_UNKNOWN_ERROR = 33;
        public const int ERROR_RPC_JSON_DECODE = 34;
        public const int ERROR_RPC_INVALID_LEVEL = 49;
        public const int ERROR_RPC_CURR_NOT_ENOUGH = 50;
        public const int ERROR_RPC_CURR_WITHDRAW_FAULT = 51;
        public const int ERROR_RPC_OVER_MAX_DAYS = 52;

        public VipRpcException(int no, params object[] args)
            : base(no, args)
        { }
        /// <summary>
        /// Codes without a case give an empty string, and cases with {0} need args[0]. The unknown
        /// error prints its argument as four hex digits: errno 105 gives "RPC unknown error:
        /// (0x0069)".
        /// </summary>
        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case ERROR_RPC_OP_TIMEOUT:
                    return "RPC operation timeout";
                case ERROR_RPC_OP_ERROR:
                    return string.Format("RPC operation error: {0}", args[0]);

                case ERROR_RPC_COOLDOWN_NOT_OVER:
                    return "RPC cooldown is not over";
                case ERROR_RPC_UNKNOWN_ERROR:
                    return string.Format("RPC unknown error: (0x{0:X4})", args[0]);
                case ERROR_RPC_JSON_DECODE:
                    return string.Format("RPC json decode error: {0}", args[0]);
                case ERROR_RPC_INVALID_LEVEL:
                    return string.Format("RPC vip invalid level: {0}", args[0]);
                case ERROR_RPC_CURR_NOT_ENOUGH:
                    return string.Format("RPC currency not enough");
                case ERROR_RPC_CURR_WITHDRAW_FAULT:
                    return string.Format("RPC currency withdraw fault");
                case ERROR_RPC_OVER_MAX_DAYS:
                    return string.Format("RPC vip over max days");

                default:
                    return string.Empty;
            }
        }
    }

}
