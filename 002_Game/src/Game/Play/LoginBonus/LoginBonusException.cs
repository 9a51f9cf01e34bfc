/*
 * Builds readable messages for login bonus RPC failures from an error number and its arguments.
 * Numbers it does not list yield an empty string.
 */
using Game.Core.Common;
namespace Game.Play.LoginBonus
{
    /// <summary>
    /// 登录奖励异常；
    /// </summary>
    public sealed class LoginBonusException : ExceptionBase
    {
        public LoginBonusException(int no, params object[] args)
            : base(no, args)
        {
        }

        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                // RPC异常，超时
                case LoginBonusExceptionNo.RPC_ASYNC_OP_TIMEOUT:    // 超时
                    return "RPC async operation timeout";
                case LoginBonusExceptionNo.RPC_ASYNC_OP_ERROR:      // 调用过程或结果返回是发生错误 
                    // args[0] is the error text that LoginBonusRpcReq builds from the base op's
                    // internal error.
                    return string.Format("RPC async operation error: {0}", args[0]);
                case LoginBonusExceptionNo.RPC_COOLDOWN_NOT_OVER:           // 冷却中
                    return "RPC cooldown is not over";
                // RPC异常，未知错误
                case LoginBonusExceptionNo.RPC_UNKNOWN_ERROR:
                    // args[0] is printed as at least four upper-case hex digits, so errno 31 gives
                    // "RPC unknown error: (0x001F)".
                    return string.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);
                default:
                    return string.Empty;
            }
        }
    } // class
} // namespace
