/*
 * Clothes error type that maps an error number and its arguments to message text; numbers not
 * listed yield an empty string.
 */
using Game.Core.Common;
using UnityEngine;

namespace Game.Play.Clothes
{
    public sealed class ClothesException : ExceptionBase
    {
        public ClothesException(int no, params object[] args) : base(no, args) { }

        protected override string ToMessage(int no, params object[] args)
        {
            switch(no)
            {
                case ClothesExceptionNo.RPC_ASYNC_OP_TIMEOUT: return "RPC async operation timeout";
                // args[0] must be present; its text is placed after the colon.
                case ClothesExceptionNo.RPC_ASYNC_OP_ERROR: return string.Format("RPC async operation error: {0}", args[0]);
                case ClothesExceptionNo.RPC_COOLDOWN_NOT_OVER: return "RPC cooldown is not over";
                // The code is shown as hex with at least four digits, e.g. 255 gives (0x00FF).
                case ClothesExceptionNo.RPC_UNKNOWN_ERROR: return string.Format("RPC unknown error: (0x{0:X4})", ((int)args[0]));
                default: return string.Empty;
            }
        }
    }
}
