using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Common;
using JetBrains.Annotations;
using TitanProto;
using SolbeNix;

namespace Game.Play.Finale
{
    /// <summary>
    /// Asks the server to settle the ending. It sends no int arguments.
    /// </summary>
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

    /// <summary>
    /// Requests the ending data. It sends no int arguments, and the reply is handled in
    /// PlayerFinale.OnClientCmdReceived.
    /// </summary>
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

    /// <summary>
    /// Base class for ending RPC ops. It turns both server errnos and transport errors into a
    /// FinaleException.
    /// </summary>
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
                // The conversion is done lazily and only once. An exception already set through
                // Done takes priority over InternalError.
                if (RpcException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        case SystemEcode.Timeout:
                            RpcException = new FinaleException(FinaleEcode.Timeout);
                            break;

                        default:
                            RpcException = new FinaleException(FinaleEcode.NetworkError, InternalError.ToString());
                            break;
                    }
                }

                return RpcException;
            }
        }

        protected FinaleException RpcException { get; private set; }

        /// <summary>
        /// A null argument marks success. base.Done always receives null, so the error is reported
        /// only through RpcException.
        /// </summary>
        public void Done(FinaleException exception)
        {
            RpcException = exception;
            base.Done(null);
        }

        public static FinaleException ToFinaleException(FinaleRpcErrno errno, params object[] args)
        {
            switch (errno)
            {
                case FinaleRpcErrno.Success:
                    return null;

                case FinaleRpcErrno.CooldownNotOver:
                    return new FinaleException(FinaleEcode.CooldownNotOver);
                case FinaleRpcErrno.GetFailure:
                    return new FinaleException(FinaleEcode.GetFinaleFailure);
                case FinaleRpcErrno.TodayIsNotFinalDay:
                    // The current schedule day is passed along so the message can show it.
                    return new FinaleException(FinaleEcode.TodayIsNotFinalDay, SingletonBase<Player>.Instance.PlayerSchedule.Day);
                case FinaleRpcErrno.GiveRewareFailure:
                    return new FinaleException(FinaleEcode.GiveRewareFailure);

                default:
                    // Unlisted errnos are kept as an argument for the message text.
                    return new FinaleException(FinaleEcode.RpcUnknownError, errno);
            }
        }

        protected static void SendFinaleServerCmd(FinaleRpcCmd cmd, ulong id, List<uint> intargs)
        {
            ServerRpc.PlayerFinaleServerCmd((uint)cmd, id, intargs);
        }
    }
}
