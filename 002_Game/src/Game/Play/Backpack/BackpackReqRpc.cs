/*
 * Wraps one backpack server command as a managed async operation. Executing it sends the command,
 * the operation's Id, and its integer and string arguments, and a later Done call stores the
 * outcome. Error returns an exception passed to Done if there is one. Otherwise it turns a timeout
 * or other internal async error into a backpack RPC exception and caches it. ToException maps a
 * server error code to such an exception, with null for success.
 */
using Game.Backpack;
using Game.Backpack.Stash;
using Game.Core.Async;
using Game.Core.Common;
using System.Collections.Generic;
using SolbeNix;

namespace Game.Play.Backpack
{
    public class BackpackReqRpc : AsyncOpBase
    {
        protected BackpackRpcException RpcException { get; private set; }

        public BackpackReqRpc(ulong id, float timeout) : base(id, timeout) { }

        /// <summary>
        /// args must hold the command, then an integer list, then a string list. The lists are cast
        /// with as, so an entry of the wrong type is sent as null.
        /// </summary>
        protected override void OnExecute(params object[] args)
        {
            var cmd = (BackpackRpcCmd)args[0];
            var intargs = args[1] as List<uint>;
            var strargs = args[2] as List<string>;
            SendBackpackServerCmd((uint)cmd, Id, intargs, strargs);
        }

        public override ExceptionBase Error
        {
            get
            {
                if (RpcException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        case AsyncOpExceptionNo.OP_TIMEOUT:
                            RpcException = new BackpackRpcException(BackpackRpcExceptionNo.RPC_ASYNC_OP_TIMEOUT);
                            break;
                        default:
                            RpcException = new BackpackRpcException(BackpackRpcExceptionNo.RPC_ASYNC_OP_ERROR, InternalError.ToString());
                            break;
                    }
                }
                return RpcException;
            }
        }

        /// <summary>
        /// Stores the exception before completing the base with null, so Error reports it instead
        /// of any internal error.
        /// </summary>
        public void Done(BackpackRpcException exception)
        {
            this.RpcException = exception;
            base.Done(null);
        }

        public static BackpackRpcException ToException(BackpackRpcError errno, params object[] args)
        {
            switch (errno)
            {
                case BackpackRpcError.Success:
                    return null;
                case BackpackRpcError.CooldownNotOver:
                    return new BackpackRpcException(BackpackRpcExceptionNo.RPC_COOLDOWN_NOT_OVER);
                // Both refine error codes map to the same invalid-feeds exception. Unknown codes
                // keep their numeric value for the message.
                case BackpackRpcError.RefineFault:
                case BackpackRpcError.RefineInvalidFeeds:
                    return new BackpackRpcException(BackpackRpcExceptionNo.RPC_REFINE_INVALIDE_FEEDS);
                default:
                    return new BackpackRpcException(BackpackRpcExceptionNo.RPC_UNKNOWN_ERROR, (int)errno);
            }
        }

        protected static void SendBackpackServerCmd(uint cmd,
                                                    ulong id,
                                                    List<uint> intargs,
                                                    List<string> strargs)
        {
            ServerRpc.PlayerBackpackServerCmd(cmd, id, intargs, strargs);
        }
    }

    public class CarryItem
    {
        public VrItem item;
        public int carryIdx;
        public bool isCarry;
    }
}
