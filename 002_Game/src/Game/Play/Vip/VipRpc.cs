/*
 * Defines the VIP RPC command and errno numbers and the request ops that PlayerVip sends. Each op
 * sends its command through ServerRpc on Execute, and PlayerVip fills its result fields before
 * Done. Error turns internal op failures into VipRpcException.
 */
using Game.Core.Async;
using Game.Core.Common;

using System.Collections.Generic;
using rpc;
using SolbeNix;

using Game.Play;


namespace Game.Play.Vip
{
    
	/// <summary>
	/// Numbered from 0 in order: StatusReq 1, BuyReq 2, StatusRply 3, BuyRply 4. The value travels
	/// as a uint and is cast back on receipt, so reordering the members changes what is sent.
	/// </summary>
	public enum RpcCmd : int
	{
		None,
        //Req
        StatusReq,  //请求状态,返回
        BuyReq,     //请求购买,返回

        //Rply
		StatusRply,
        BuyRply,
	}
    
    /// <summary>
    /// CooldownNotOver is 10000. InvalidLevel is 101 and the members after it count on from there,
    /// so OverMaxDays is 104.
    /// </summary>
    public enum RpcErrorNo :int
    {
        Success,
        //Client Error
        CooldownNotOver = 10000,
        //ServerFunction
        InvalidLevel = 101,
        CurrNotEnough,
        CurrWithdrawFault,
        OverMaxDays,
    }

    public class VipStatusReq : VipReq
    {
        public VipStatusReq(ulong id, float timeout) : base(id, timeout) { }
        /// <summary>
        /// Filled from the status reply as key to value pairs.
        /// </summary>
        public Dictionary<int, int> status { get; internal set; }
    }

    public class VipBuyReq : VipReq
    {
        public VipBuyReq(ulong id, float timeout) : base(id, timeout) { }
        public int level { get; internal set; }
        public long expire { get; internal set; }
    }

    public class VipReq : AsyncOpBase
    {
        public VipReq(ulong id, float timeout) : base(id, timeout) { }
        protected VipRpcException RpcException { get; private set; }
        /// <summary>
        /// Expects args in the order command, uint list, string list. A list that is not of the
        /// expected type becomes null.
        /// </summary>
        protected override void OnExecute(params object[] args)
        {
            RpcCmd cmd = (RpcCmd)(int)args[0];
            List<uint> uintargs = args[1] as List<uint>;
            List<string> strargs = args[2] as List<string>;
            SendVipServerCmd((uint)cmd, Id, uintargs, strargs);
        }
        /// <summary>
        /// Internal error 4 becomes a timeout, and any other internal error becomes an op error
        /// with the internal text. An exception set by Done takes precedence.
        /// </summary>
        public override ExceptionBase Error
        {
            get
            {
                if (RpcException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        case 4:
                            RpcException = new VipRpcException(VipRpcException.ERROR_RPC_OP_TIMEOUT);
                            break;
                        default:
                            RpcException = new VipRpcException(VipRpcException.ERROR_RPC_OP_ERROR, InternalError.ToString());
                            break;
                    }
                }
                return RpcException;
            }
        }

        /// <summary>
        /// The base op completes without error, and the VIP-level exception is kept for Error.
        /// </summary>
        public void Done(VipRpcException exception)
        {
            this.RpcException = exception;
            base.Done(null);
        }
        /// <summary>
        /// args[0] is expected to be the payload uint list, and for InvalidLevel its first value is
        /// reported, or 0 if absent. Values without a case, Success among them, become
        /// ERROR_RPC_UNKNOWN_ERROR.
        /// </summary>
        public static VipRpcException ToException(RpcErrorNo errno, params object[] args)
        {
            List<uint> data = null;
            if (args != null && args.Length > 0)
            {
                data = args[0] as List<uint>;
            }
            switch (errno)
            {
                case RpcErrorNo.CooldownNotOver:
                    return new VipRpcException(VipRpcException.ERROR_RPC_COOLDOWN_NOT_OVER);
                case RpcErrorNo.InvalidLevel:
                    return new VipRpcException(VipRpcException.ERROR_RPC_INVALID_LEVEL, (data != null && data.Count > 0) ? data[0] : 0);
                case RpcErrorNo.CurrNotEnough:
                    return new VipRpcException(VipRpcException.ERROR_RPC_CURR_NOT_ENOUGH);
                case RpcErrorNo.CurrWithdrawFault:
                    return new VipRpcException(VipRpcException.ERROR_RPC_CURR_WITHDRAW_FAULT);
                case RpcErrorNo.OverMaxDays:
                    return new VipRpcException(VipRpcException.ERROR_RPC_OVER_MAX_DAYS);

                default:
                    return new VipRpcException(VipRpcException.ERROR_RPC_UNKNOWN_ERROR, (int)errno);
            }
        }

        protected static void SendVipServerCmd(uint cmd, ulong id, List<uint> intargs, List<string> strargs)
        {
            ServerRpc.PlayerVipServerCmd(cmd, id, intargs, strargs);
        }
    }
}
