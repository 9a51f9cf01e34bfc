/*
 * Async op used for every friend RPC. Execute takes the command with its int and string lists and
 * sends them with the op's Id, and the reply handler completes the op by that Id with a mapped
 * FriendException. Error exposes the same exception that FriendException returns.
 */
using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Common;
using JetBrains.Annotations;
using SolbeNix;

namespace Game.Play.Friend
{
    /// <summary>
    /// 好友API存取。
    /// </summary>
    public class FriendRpcReq : AsyncOpBase
    {
        private FriendException _friendException;

        public FriendRpcReq(ulong id, float timeout)
            : base(id, timeout)
        {
            _friendException = null;
        }

        protected override void OnExecute(params object[] args)
        {
            // args must come in the order SendServerReq passes them: command, List<uint>,
            // List<string>. A list of another type arrives as null through the as casts.
            var cmd = (FriendRpcCmd)args[0];
            var intArgs = args[1] as List<uint>;
            var strArgs = args[2] as List<string>;

            SendFriendServerCmd(cmd, Id, intArgs, strArgs);
        }

        public FriendException FriendException
        {
            get 
            {
                // Lazily converts a base-class failure into a FriendException and caches it,
                // timeout to its own code and anything else to the generic error. An exception
                // already set by Done takes priority.
                if (_friendException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        case AsyncOpException.TIMEOUT:
                            _friendException = new FriendException(FriendExceptionNo.RPC_ASYNC_OP_TIMEOUT);
                            break;

                        default:
                            _friendException = new FriendException(FriendExceptionNo.RPC_ASYNC_OP_ERROR, InternalError.ToString());
                            break;
                    }
                }

                return _friendException;
            }
        }

        [CanBeNull]
        public override ExceptionBase Error
        {
            get { return FriendException; }
        }

        public void Done(FriendException friendException)
        {
            _friendException = friendException;
            // Completes the base op without an internal error, so the server result lives only in
            // _friendException.
            base.Done(null);
        }

        /// <summary>
        /// Only CooldownNotOver has its own code. Every other non-Success value becomes
        /// RPC_UNKNOWN_ERROR with the errno attached.
        /// </summary>
        public static FriendException ToFriendException(FriendRpcErrno errno, params object[] args)
        {
            switch (errno)
            {
                case FriendRpcErrno.Success:
                    return null;

                case FriendRpcErrno.CooldownNotOver:
                    return new FriendException(FriendExceptionNo.RPC_COOLDOWN_NOT_OVER);

                default:
                    return new FriendException(FriendExceptionNo.RPC_UNKNOWN_ERROR, errno);
            }
        }

        protected static void SendFriendServerCmd(FriendRpcCmd cmd, ulong id, List<uint> intArgs, List<string> strArgs)
        {
            ServerRpc.PlayerFriendServerCmd((uint)cmd, id, intArgs, strArgs);
        }
    }
} 
