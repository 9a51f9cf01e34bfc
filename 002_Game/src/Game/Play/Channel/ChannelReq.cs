/*
 * Async operations for channel-server commands. OnExecute forwards a command number and optional
 * integer and string argument lists to the server RPC. The reply is handled elsewhere and ends the
 * operation through Done, which records a ChannelRpcException. Error combines that exception with
 * the base class's internal error, and ChannelCntReq adds the per-channel counts filled in on
 * success.
 */
using Game.Core.Async;
using System;
using System.Collections.Generic;
using Game.Core.Common;
using SolbeNix;

namespace Game.Play.Channel {

    public class ChannelCntReq : ChannelReq {

        public ChannelCntReq(UInt64 id, Single timeout)
            : base(id, timeout) {
        }

        /// <summary> 频道人数 </summary>
        public Dictionary<Int32, Int32> cnt { get; internal set; }
    }

    public class ChannelReq : AsyncOpBase {
    	
        public ChannelReq(UInt64 id, Single timeout)
            : base(id, timeout) {
        }

        protected ChannelRpcException RpcException { get; private set; }

        protected override void OnExecute(params Object [] args) {
            // args[0] is the command as a boxed int. args[1] and args[2] may be null or of another
            // type, in which case the as casts pass null.
            RpcCmd cmd = (RpcCmd) ((int)args[0]);
            List<UInt32> intargs = args[1] as List<UInt32>;
            List<String> strargs = args[2] as List<String>;
            SendChannelServerCmd((UInt32)cmd, intargs, strargs);
        }

        public override ExceptionBase Error {
            get {
                // Translates the base internal error only once and caches it in RpcException, so
                // later reads return the same object. A timeout becomes ERRNO_TIMEOUT, and any
                // other code becomes ERRNO_OPERATION_ERROR carrying the original text.
                if(RpcException == null && InternalError != null) {
                    var eno = InternalError.No;
                    switch(eno) {
                        case AsyncOpException.TIMEOUT: {
                            RpcException = new ChannelRpcException(ChannelRpcException.ERRNO_TIMEOUT);
                            break;
                        }
                        default: {
                            RpcException = new ChannelRpcException(ChannelRpcException.ERRNO_OPERATION_ERROR, InternalError.ToString());
                            break;
                        }
                    }
                }
                return RpcException;
            }
        }

    	public void Done(ChannelRpcException exception) {
            // The exception is stored before base.Done(null). The base operation therefore
            // finishes without an internal error, and Error reports this value instead.
            RpcException = exception;
            base.Done(null);
    	}

        public static ChannelRpcException ToException(RpcErrorNo errno, params object[] args)
        {
            Int32 no = (Int32)errno;
            switch ((RpcErrorNo) no) {
                case RpcErrorNo.CooldownNotOver:
                    return new ChannelRpcException(ChannelRpcException.ERRNO_COOLDOWN_NOT_OVER);
                case RpcErrorNo.ChannelUnenterable:
                    return new ChannelRpcException(ChannelRpcException.ERRNO_CHANNEL_UNENTERABLE);
                case RpcErrorNo.ChannelAllFull:
                    return new ChannelRpcException(ChannelRpcException.ERRNO_CHANNEL_ALL_FULL);
                default:
                    // Unmapped codes keep their number, which ChannelRpcException prints as four
                    // hex digits; for example 5 becomes 0x0005.
                    return new ChannelRpcException(ChannelRpcException.ERRNO_UNKNOWN_ERROR, no);
            }
        }

        protected static void SendChannelServerCmd(UInt32 cmd, List<UInt32> intargs, List<String> strargs)
        {
            ServerRpc.PlayerChannelServerCmd(cmd, intargs, strargs);
        }
    }
}
