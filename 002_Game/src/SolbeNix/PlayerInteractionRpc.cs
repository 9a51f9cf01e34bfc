/*
 * Connects the interaction module to the RPC layer in both directions. PlayerInteractionClientCmd
 * receives server commands and hands them to the Player singleton's PlayerInteraction.
 * InteractionRpcReq is the async op that sends a command under its own id and later carries the
 * outcome. Done stores a typed exception from the reply. If none was stored but the base op
 * reports an internal error, the Error getter turns it into a timeout or generic error exception.
 */
using System;
using System.Collections.Generic;
using TitanUtil;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Event;
using SolbeNix;

namespace SolbeNix
{
    public sealed class PlayerInteractionClientCmd : PlayerInteractionClientCmdRT
    {
        protected override void Invoke(uint p1, ulong p2, List<uint> p3, List<string> p4)
        {
            // p1 is cast to the command enum; p2 is the request id that OnClientCmdReceived uses
            // to find the pending op.
            Game.Core.Common.SingletonBase<Game.Play.Player>.Instance.PlayerInteraction.OnClientCmdReceived((Game.Play.Interaction.InteractionRpcCmd)p1, p2, p3, p4);
        }
    }
} // namespace

namespace Game.Play.Interaction
{
    /// <summary>
    /// Interaction Rpc 请求
    /// </summary>
    public class InteractionRpcReq : AsyncOpBase
    {
        // 异步操作超时的内部错误号
        private const int AsyncOpTimeoutNo = 4;

        private InteractionException _interactionException = null;

        public InteractionRpcReq(UInt64 id, float timeout)
            : base(id, timeout)
        {
        }

        protected override void OnExecute(params object[] args)
        {
            // Arguments are read by position: command, int list, string list. The lists may be
            // null, since the info and start requests pass null.
            InteractionRpcCmd cmd = (InteractionRpcCmd)args[0];
            List<uint> intArgs = args[1] as List<uint>;
            List<string> strArgs = args[2] as List<string>;
            SendInteractionServerCmd(cmd, Id, intArgs, strArgs);
        }

        public InteractionException InteractionException
        {
            get
            {
                // The exception is built once and cached. Internal error number 4 becomes a
                // timeout; any other internal error becomes a generic error carrying its text.
                if (_interactionException == null && InternalError != null)
                {
                    if (InternalError.No == AsyncOpTimeoutNo)
                        _interactionException = new InteractionException(InteractionExceptionNo.RPC_ASYNC_OP_TIMEOUT);
                    else
                        _interactionException = new InteractionException(InteractionExceptionNo.RPC_ASYNC_OP_ERROR, InternalError.ToString());
                }
                return _interactionException;
            }
        }

        public override ExceptionBase Error
        {
            get { return this.InteractionException; }
        }

        public void Done(InteractionException interactionException)
        {
            _interactionException = interactionException;
            // The typed exception is stored before base.Done is called with null, so Error returns
            // it from then on.
            base.Done(null);
        }

        public static InteractionException ToInteractionException(InteractionRpcErrno errno, params object[] args)
        {
            switch (errno)
            {
                case InteractionRpcErrno.Success:
                    return null;
                // AlreadyOver, NoPermission and ScoreReceived are logged or ignored but produce no
                // exception, so such requests complete as successful.
                case InteractionRpcErrno.AlreadyOver:
                    Log.Warn("Interaction already over.");
                    return null;
                case InteractionRpcErrno.NoPermission:
                    Log.Warn("No Permission.");
                    return null;
                case InteractionRpcErrno.ScoreReceived:
                    return null;
                case InteractionRpcErrno.CooldownNotOver:
                    return new InteractionException(InteractionExceptionNo.RPC_COOLDOWN_NOT_OVER);
                default:
                    return new InteractionException(InteractionExceptionNo.RPC_UNKNOWN_ERROR, errno);
            }
        }

        protected static void SendInteractionServerCmd(InteractionRpcCmd cmd, ulong id, List<uint> intArgs, List<string> strArgs)
        {
            ServerRpc.PlayerInteractionServerCmd((uint)cmd, id, intArgs, strArgs);
        }
    } // class
} // namespace
