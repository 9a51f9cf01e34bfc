/*
 * Chat error type that turns an error number and its arguments into message text; unlisted numbers
 * give an empty string.
 */
using Game.Core.Common;
using UnityEngine;

namespace Game.Play.Chat
{
    public sealed class ChatException : ExceptionBase
    {
        public ChatException(int no, params object[] args) : base(no, args) { }

        protected override string ToMessage(int no, params object[] args)
        {
            switch(no)
            {
                case ChatExceptionNo.RPC_ASYNC_OP_TIMEOUT: return "RPC async operation timeout";
                case ChatExceptionNo.RPC_ASYNC_OP_ERROR: return string.Format("RPC async operation error: {0}", args[0]);
                case ChatExceptionNo.RPC_COOLDOWN_NOT_OVER: return "RPC cooldown is not over";
                // The code is shown as uppercase hex with at least four digits, e.g. 42 gives
                // (0x002A).
                case ChatExceptionNo.RPC_UNKNOWN_ERROR: return string.Format("RPC unknown error: (0x{0:X4})", ((int)args[0]));
                default: return string.Empty;
            }
        }
    }
}
