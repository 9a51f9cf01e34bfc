/*
 * Interaction exception that builds its message from its number. Timeout and cooldown use fixed
 * text, and the async error shows args[0]. The unknown error prints args[0] as an int in at least
 * four hex digits, so 255 reads "(0x00FF)". Any other number yields an empty string.
 */
using System;
using Game.Common;
using Game.Core.Common;

namespace Game.Play.Interaction
{
    public class InteractionException : ExceptionBase
    {
        public InteractionException(int no, params object[] args) : base(no, args) { }

        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case InteractionExceptionNo.RPC_ASYNC_OP_TIMEOUT:
                    return "RPC async operation timeout";
                case InteractionExceptionNo.RPC_ASYNC_OP_ERROR:
                    return String.Format("RPC async operation error: {0}", args[0]);
                case InteractionExceptionNo.RPC_COOLDOWN_NOT_OVER:
                    return "RPC cooldown is not over";
                case InteractionExceptionNo.RPC_UNKNOWN_ERROR:
                    return String.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);
                default:
                    //WARN: code should never reached here
                    return String.Empty;
            }
        }
    }
}
