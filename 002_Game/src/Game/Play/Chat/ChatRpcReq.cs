/*
 * Wraps one chat server call as a managed async operation. Execute takes the command, a list of
 * integers and a list of byte arrays, in that order, and forwards them to the server. The result
 * is set through Done, with an exception from ToChatException or null for success. It is read
 * through ChatException or Error, which also cover timeouts and other async failures.
 */
using System.Xml.Serialization;
using Game.Core.Async;
using Game.Core.Common;
using System.Collections.Generic;

namespace Game.Play.Chat
{
    public class ChatRpcReq : AsyncOpBase
    {
        private ChatException _chatException;  
        public ChatRpcReq(ulong id, float timeout) :base(id, timeout){
            _chatException = null;
        }

        protected override void OnExecute(params object[] args)
        {
            ChatRpcCmd cmd =(ChatRpcCmd)args[0];
            // The as casts give null for lists of another type, and those nulls are passed on
            // unchanged.
            List<uint> intArgs = args[1] as List<uint>;
            List<byte[]> strArgs = args[2] as List<byte[]>;
            SendChatServerCmd(cmd, intArgs, strArgs);
        }

        public ChatException ChatException
        {
            get
            {
                // A result stored by Done wins. Otherwise an internal error is translated once and
                // cached: timeouts without arguments, other errors with their text.
                if (null == _chatException && null != InternalError)
                {
                    switch (InternalError.No)
                    {
                        case AsyncOpException.TIMEOUT:
                            _chatException = new ChatException(ChatExceptionNo.RPC_ASYNC_OP_TIMEOUT);
                            break;

                        default:
                            _chatException = new ChatException(ChatExceptionNo.RPC_ASYNC_OP_ERROR, InternalError.ToString());
                            break;
                    }
                }

                return _chatException;
            }
        }

        public override ExceptionBase Error
        {
            get { return ChatException; }
        }

        public void Done(ChatException loginBonusException)
        {
            // The result is stored before base.Done, so it is in place when the operation
            // completes; null here means success.
            _chatException = loginBonusException;
            base.Done(null);
        }


        public static ChatException ToChatException(ChatRpcErrno errno, params object[] args)
        {
            switch (errno)
            {
                // Only success and cooldown are mapped; every other code becomes an unknown error
                // carrying the code.
                case ChatRpcErrno.Success:
                    return null;
                case ChatRpcErrno.CooldownNotOver:
                    return new ChatException(ChatExceptionNo.RPC_COOLDOWN_NOT_OVER);

                default:
                    return new ChatException(ChatExceptionNo.RPC_UNKNOWN_ERROR, errno);
            }
        }

        protected static void SendChatServerCmd(ChatRpcCmd cmd, List<uint> intArgs, List<byte[]> strArgs)
        {
            SolbeNix.ServerRpc.PlayerChatServerCmd((uint)cmd, intArgs, strArgs);
        }
    }
}
