/*
 * Mission RPC exception that turns its numeric code and arguments into a message text; codes 17
 * and 33 read args[0], and codes not listed give an empty string.
 */
using Game.Core.Common;
using SolbeNix;

namespace Game.Play.Mission
{
    public class MissionException : ExceptionBase
    {
        public MissionException(int no, params object[] args)
            : base(no, args) { }

        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case 16:
                    return "RPC async operation timeout";
                case 17:
                    return string.Format("RPC async operation error: {0}", args[0]);
                case 32:
                    return "RPC cooldown is not over";
                case 33:
                    // X4 pads the value to at least four uppercase hex digits, e.g. 255 gives
                    // "(0x00FF)".
                    return string.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);
                default:
                    return string.Empty;
            }
        }
    }   //class MissionException
}
