/*
 * Defines the async ops for the finale RPCs: a shared base that turns server error codes and
 * async-op failures into a FinaleException, and two requests that each send one command with an
 * empty int list. Execute on a request sends its command tagged with the op's Id. The reply
 * handler later finds the op by that Id and calls Done with the mapped exception, which Error then
 * returns.
 */
using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Common;
using JetBrains.Annotations;
using SolbeNix;

namespace Game.Play.Finale
{
    public class FinaleOverRequest : FinaleRpcRequest
    {
        public FinaleOverRequest(ulong id, float timeout) : base(id, timeout)
        {
        }

        protected override void OnExecute(params object[] args)
        {
            SendFinaleServerCmd(FinaleRpcCmd.OverReq, Id, new List<uint>());
        }
    }

    public class FinaleGetDataRequest : FinaleRpcRequest
    {
        public FinaleGetDataRequest(ulong id, float timeout) : base(id, timeout)
        {
        }

        protected override void OnExecute(params object[] args)
        {
            SendFinaleServerCmd(FinaleRpcCmd.GetFinaleReq, Id, new List<uint>());
        }
    }

    public class FinaleRpcRequest : AsyncOpBase
    {
        public FinaleRpcRequest(ulong id, float timeout)
            : base(id, timeout)
        {
        }

        [CanBeNull]
        public override ExceptionBase Error
        {
            get
            {
                // Error is built lazily: an exception already stored by Done wins. Otherwise a
                // base-class failure is mapped once and cached in RpcException, TIMEOUT to the
                // timeout code and anything else to the generic error carrying its text.
                if (RpcException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        case AsyncOpException.TIMEOUT:
                            RpcException = new FinaleException(FinaleExcptionNo.RPC_ASYNC_OP_TIMEOUT);
                            break;

                        default:
                            RpcException = new FinaleException(FinaleExcptionNo.RPC_ASYNC_OP_ERROR, InternalError.ToString());
                            break;
                    }
                }

                return RpcException;
            }
        }

        protected FinaleException RpcException { get; private set; }

        public void Done(FinaleException exception)
        {
            RpcException = exception;
            // The base op is completed with no internal error, so a server-side failure is
            // reported only through RpcException.
            base.Done(null);
        }

        /// <summary>
        /// Success maps to null so callers can pass the result straight to Done. TodayIsNotFinalDay
        /// also records the player's current schedule day, and any code not listed becomes
        /// RPC_UNKNOWN_ERROR carrying the raw errno.
        /// </summary>
        public static FinaleException ToFinaleException(FinaleRpcErrno errno, params object[] args)
        {
            switch (errno)
            {
                case FinaleRpcErrno.Success:
                    return null;

                case FinaleRpcErrno.CooldownNotOver:
                    return new FinaleException(FinaleException.COOLDOWN_NOT_OVER);
                case FinaleRpcErrno.GetFailure:
                    return new FinaleException(FinaleException.GET_DATA_FAILURE);
                case FinaleRpcErrno.TodayIsNotFinalDay:
                    return new FinaleException(FinaleException.TODAY_NOT_FINAL_DAY, SingletonBase<Player>.Instance.PlayerSchedule.Day);
                case FinaleRpcErrno.GiveRewareFailure:
                    return new FinaleException(FinaleException.GIVE_REWARD_FAILURE);

                default:
                    return new FinaleException(FinaleException.RPC_UNKNOWN_ERROR, errno);
            }
        }

        protected static void SendFinaleServerCmd(FinaleRpcCmd cmd, ulong id, List<uint> intargs)
        {
            ServerRpc.PlayerFinaleServerCmd((uint)cmd, id, intargs);
        }
    }
}
