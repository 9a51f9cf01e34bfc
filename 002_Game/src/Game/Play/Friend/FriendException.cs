/*
 * Friend exception whose message is chosen by its number. The async error variant shows its first
 * argument, and the unknown variant shows the first argument as hex padded to four digits, so 26
 * becomes "(0x001A)". Numbers not listed give an empty message.
 */
using System;
using Game.Common;
using Game.Core.Common;

namespace Game.Play.Friend
{
    public class FriendException : ExceptionBase
    {
        public FriendException(int no, params object[] args) : base(no, args) { }

        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case FriendExceptionNo.RPC_ASYNC_OP_TIMEOUT:
                    return "RPC async operation timeout";
                case FriendExceptionNo.RPC_ASYNC_OP_ERROR:
                    return String.Format("RPC async operation error: {0}", args[0]);
                case FriendExceptionNo.RPC_COOLDOWN_NOT_OVER:
                    return "RPC cooldown is not over";
                case FriendExceptionNo.RPC_UNKNOWN_ERROR:
                    return String.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);
                default:
                    //WARN: code should never reached here
                    return String.Empty;
            }
        }
    }
}
