/*
 * Turns attribute error numbers into message text. Codes 17 and 33 read args[0], and any other
 * unlisted code gives an empty string.
 */
using System;
using Game.Core.Common;

namespace Game.Play.Attrs
{
    public class AttrsException : ExceptionBase
    {
        public AttrsException(int no, params object[] args)
            : base(no, args)
        {
        }

        protected override string ToMessage(int no, params object[] args)
        {
            switch (no) {
                case 16: return "RPC async operation timeout";
                case 17: return string.Format("RPC async operation error: {0}", args[0]);
                case 32: return "RPC cooldown is not over";
                // args[0] must be a boxed int; 31 formats as "RPC unknown error: (0x001F)".
                case 33: return string.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);
            }
            return String.Empty;
        }
    }
}
