/*
 * Supplies the message text for achievement exceptions, keyed by the number given to the
 * constructor; some messages are built from the extra arguments.
 */
using Game.Core.Common;

namespace Game.Play.Achievement
{
    /// <summary>
    /// 成就系统异常类
    /// </summary>
    public sealed class AchievementException : ExceptionBase
    {
        public AchievementException(int no, params object[] args)
            : base(no, args)
        {
        }

        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case 1:
                    return "invalid achievement handler";

                case 2:
                    return "achievement model is not yet ready";

                case 16:
                    return "RPC async operation timeout";
                case 17:
                    // Needs at least one argument; otherwise args[0] throws
                    // IndexOutOfRangeException.
                    return string.Format("RPC async operation error: {0}", args[0]);
                case 33:
                    // Needs a boxed int argument, printed as four upper-case hex digits, so 255
                    // gives "RPC unknown error: (0x00FF)".
                    return string.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);

                case 34:
                    return "achievement initial error";
                case 35:
                    return "achievement poll error";
                case 36:
                    return "achievement reward error";
                case 37:
                    return "achievement reward all error";
                default:
                    // An unlisted number yields an empty message rather than fallback text.
                    return string.Empty;
            }
        }
    }
}
