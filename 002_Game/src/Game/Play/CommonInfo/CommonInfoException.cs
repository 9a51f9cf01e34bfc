/*
 * Turns a common info error number into its message text.
 */
using Game.Core.Common;
namespace Game.Play.CommonInfo
{
    public class CommonInfoException : ExceptionBase
    {
        public CommonInfoException(int no, params object[] args) : base(no, args) { }

        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                // Codes 16 and 17 come from CommonInfoRpcReq's internal error mapping, and 32 and
                // 33 from ToCommonInfoException.
                case 16:
                    return "RPC async operation timeout";
                case 17:
                    return string.Format("RPC async operation error: {0}", args[0]);
                case 32:
                    return "RPC cooldown is not over";
                case 33:
                    // args[0] is shown as four hex digits, e.g. 31 gives "(0x001F)"; unknown codes
                    // yield an empty string.
                    return string.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);
                default:
                    return string.Empty;
            }
        }
    }
}
