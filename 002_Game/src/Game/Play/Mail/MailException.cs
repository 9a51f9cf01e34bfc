/*
 * Turns mail RPC error numbers and their arguments into message text, returning an empty string
 * for numbers it does not list.
 */
using Game.Core.Common;

namespace Game.Play.Mail
{
    /// <summary>
    /// 邮件异常；
    /// </summary>
    public sealed class MailException : ExceptionBase
    {
        public MailException(int no, params object[] args)
            : base(no, args)
        {
        }

        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                // RPC异常，超时
                case MailExceptionNo.RPC_ASYNC_OP_TIMEOUT:    // 超时
                    return "RPC async operation timeout";
                case MailExceptionNo.RPC_ASYNC_OP_ERROR:      // 调用过程或结果返回是发生错误 
                    return string.Format("RPC async operation error: {0}", args[0]);
                case MailExceptionNo.RPC_COOLDOWN_NOT_OVER:           // 冷却中
                    return "RPC cooldown is not over";
                // RPC异常，未知错误
                case MailExceptionNo.RPC_UNKNOWN_ERROR:
                    // args[0] is padded to four hex digits, so 300 prints as "RPC unknown error:
                    // (0x012C)".
                    return string.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);
                default:
                    return string.Empty;
            }
        }
    } // class
} // namespace
