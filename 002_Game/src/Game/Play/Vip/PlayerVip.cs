/*
 * Sends VIP status and purchase requests as managed async ops with a 7 second timeout, and
 * completes them from server replies. OnRpcReceived strips the leading errno from the integer
 * arguments and fails the pending op on any non-success errno. Otherwise it hands the remaining
 * arguments to the handler for that reply, which stores results on the op before calling Done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Core.Async;
using Game.Core.Common;
using Newtonsoft.Json;

namespace Game.Play.Vip
{
    public class PlayerVip
    {
        public PlayerVip()
        {
        }

        public VipStatusReq SendStatusReq()
        {
            RpcCmd cmd = RpcCmd.StatusReq;
            var req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<VipStatusReq>(7.0f);
            if (null == req.Error)
            {
                // Status requests carry no arguments, so both lists are null.
                req.Execute(cmd, null, null);
            }
            return req;
        }
        public VipBuyReq SendBuyReq(int level)
        {
            RpcCmd cmd = RpcCmd.BuyReq;
            List<uint> uintargs = new List<uint>();
            uintargs.Add((uint)level);
            var req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<VipBuyReq>(7.0f);
            if (null == req.Error)
            {
                req.Execute(cmd, uintargs, null);
            }
            return req;
        }
        public void OnRpcReceived(RpcCmd cmd, ulong id, List<uint> intargs, List<string> strargs)
        {
            // The first integer is the errno. It is removed in place, so the handlers and
            // ToException see only the payload.
            if (intargs.Count < 1)
                return;
            RpcErrorNo errno = (RpcErrorNo)intargs[0];
            intargs.RemoveAt(0);

            // Replies whose request id is no longer managed are dropped, whether or not they carry
            // an error.
            if (!SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
                return;

            if (errno != RpcErrorNo.Success)
            {
                var operation = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<VipReq>(id);
                operation.Done(VipReq.ToException(errno, intargs, strargs));
                TitanUtil.Log.Error("cmd {0} get error({1})", cmd, errno);
                return;
            }

            switch (cmd)
            {
                case RpcCmd.StatusRply:
                    HandleStatusRply(id, intargs, strargs);
                    break;
                case RpcCmd.BuyRply:
                    HandleBuyRply(id, intargs, strargs);
                    break;
                default:
                    TitanUtil.Log.Error("Unknown cmd '{0}' received", cmd);
                    break;
            }
        }
        /// <summary>
        /// strargs[0] holds JSON pairs, so [[1,30],[2,5]] becomes {1:30, 2:5}. Any exception while
        /// decoding, such as a duplicate key or a short pair, becomes ERROR_RPC_JSON_DECODE. The
        /// finally block still completes the op, with whatever pairs were added before the failure.
        /// </summary>
        void HandleStatusRply(ulong id, List<uint> intargs, List<string> strargs)
        {
            string data = strargs != null && strargs.Count > 0 ? strargs[0] : null;
            VipRpcException exception = null;
            List<List<int>> decodeData = null;
            Dictionary<int, int> dataDict = new Dictionary<int, int>();
            try
            {
                decodeData = JsonConvert.DeserializeObject<List<List<int>>>(data);
                for (int i = 0; i < decodeData.Count; i++)
                {
                    dataDict.Add(decodeData[i][0], decodeData[i][1]);
                }
            }
            catch (Exception err)
            {
                exception = new VipRpcException(VipRpcException.ERROR_RPC_JSON_DECODE, err.Message);
            }
            finally
            {
                var operation = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<VipStatusReq>(id);
                operation.status = dataDict;
                operation.Done(exception);
            }
        }
        /// <summary>
        /// With the errno removed, intargs holds the bought level and then the expiry time. Either
        /// value defaults to 0 when missing.
        /// </summary>
        void HandleBuyRply(ulong id, List<uint> intargs, List<string> strargs)
        {
            int level = intargs != null && intargs.Count > 0 ? (int)intargs[0] : 0;
            long expiretime = intargs != null && intargs.Count > 1 ? (long)intargs[1] : 0;
            VipBuyReq operation = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<VipBuyReq>(id);
            operation.level = level;
            operation.expire = expiretime;
            operation.Done(null);
        }
    }
}
