/*
 * SendRecordReq reports a finished AVG without tracking any reply, while SendDataReq starts a
 * tracked request whose reply is routed back by id into OnAsyncOpClientCmd. That method strips the
 * status and either completes the matching AvgRpcReq with an error or passes the JSON payload to
 * HandleDataRply. HandleDataRply decodes the payload into AvgData, attaches it to the op and
 * completes it.
 */
using Game.Core.Common;
using Game.Core.Async;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;

namespace Game.Play.Avg
{
    /// <summary>
    /// Json.NET fills these public fields by name from the reply's JSON object.
    /// </summary>
    public class AvgData
    {
        public int id;
        public bool is_event;
    }

    public sealed class PlayerAvg
    {
        public PlayerAvg()
        {
        }

        public bool AutoSkipAvg { get; internal set; }

        /// <summary>
        /// 发送已经进行过的AVG的记录
        /// </summary>
        public void SendRecordReq(bool isEventTrigger, int avgID, bool isRoutine = true)
        {
            // Three values go in fixed order: the event flag as 1 or 0, the AVG id, and the
            // routine flag as 1 or 0. The command is sent with id 0 and no op is created, so
            // nothing waits for an answer.
            List<uint> intargs = new List<uint>();
            intargs.Add((uint)(isEventTrigger ? 1 : 0));
            intargs.Add((uint)avgID);
            intargs.Add((uint)(isRoutine ? 1 : 0));
            AvgRpcReq.SendRpcCmd(1, 0, intargs, null);
        }

        /// <summary>
        /// 发送需要进行的AVG的请求
        /// </summary>
        public AvgRpcReq SendDataReq()
        {
            // A timeout of 7 applies. If creation already reports an error, the op is returned
            // without sending, so callers check Error either way.
            AvgRpcReq op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<AvgRpcReq>(7f);

            if (op.Error != null)
                return op;

            op.Execute(AvgRpcCmd.DataReq, null, null);
            return op;
        }

        /// <summary>
        /// Called when avg client cmd received
        /// </summary>
        public void OnAsyncOpClientCmd(AvgRpcCmd cmd, ulong id, List<uint> intargs, List<string> strargs)
        {
            // An empty argument list is dropped, and no op is completed here.
            if (intargs.Count < 1)
            {
                return;
            }

            AvgRpcError errno = (AvgRpcError)intargs[0];
            // Removing the status shifts the payload so handlers read from index 0. This changes
            // the caller's list in place.
            intargs.RemoveAt(0);

            // A reply with no tracked op is dropped before anything else, including error logging
            // and payload handling.
            if(!SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
            {
                return;
            }

            // The op is completed with the mapped exception before the status is logged.
            if(errno != AvgRpcError.Success)
            {
                var op = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<AvgRpcReq>(id);// Cast the ticker into the type 
                op.Done(AvgRpcReq.ToException(errno));
                TitanUtil.Log.Error("get error({0})", errno);
                return;
            }

            switch (cmd)
            {
                case AvgRpcCmd.DataRply:
                    HandleDataRply(id, intargs, strargs);
                    break;
                // An unknown command is only logged, and the op is not completed here.
                default:
                    TitanUtil.Log.Error("Unknown cmd '{0}' received", cmd);
                    break;
            }
        }

        /// <summary>
        /// Expects the JSON text in strargs[0]. A decode failure becomes code 34 with the exception
        /// text, is logged, and leaves data null.
        /// </summary>
        void HandleDataRply(ulong id, List<uint> intargs, List<string> strargs)
        {
            string json = strargs[0];
            // receive a json string here!
            AvgData data = null;
            AvgRpcException exception = null;
            try
            {
                data = Newtonsoft.Json.JsonConvert.DeserializeObject<AvgData>(json);
            }
            catch (Exception e)
            {
                exception = new AvgRpcException(34, e.ToString());
            }
            if (exception != null)
            {
                TitanUtil.Log.Error(exception.ToString());
            }
            // The op is fetched without a second existence check because OnAsyncOpClientCmd has
            // already confirmed it.
            var op = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<AvgRpcReq>(id);// Cast the ticker into the type 
            // The data is attached before Done so code reacting to completion can read it; it is
            // null when decoding failed.
            op.AvgData = data;
            op.Done(exception);
        }
    }

    /// <summary>
    /// Async op created by PlayerAvg.SendDataReq
    /// </summary>
    public class AvgRpcReq : AsyncOpBase
    {
            
        public AvgRpcReq(ulong id, float timeout) : base(id, timeout)
        {
        }

        /// <summary>
        /// Set by HandleDataRply just before completion and null until then.
        /// </summary>
        public AvgData AvgData { get; internal set; }

        protected AvgRpcException RpcException { get; private set; }

        /// <summary>
        /// args[0] : AvgRpcCmd, args[1]:cmds, args[2] : strargs
        /// </summary>
        protected override void OnExecute(params object[] args)
        {
            AvgRpcCmd cmd = (AvgRpcCmd)args[0];
            List<uint> _intArgs = args[1] as List<uint>;
            List<string> _strArgs = args[2] as List<string>;
            SendRpcCmd((uint)cmd, Id, _intArgs, _strArgs);
        }

        public override ExceptionBase Error
        {
            get
            {
                // Internal error 4 becomes timeout code 16, and any other becomes code 17 with the
                // error text. The result is cached in RpcException, and a non-null exception
                // passed to Done takes precedence.
                if (RpcException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        case 4:
                            RpcException = new AvgRpcException(16);
                            break;
                        default:
                            RpcException = new AvgRpcException(17,
                                InternalError.ToString());
                            break;
                    }
                }

                return RpcException;
            }
        }

        /// <summary>
        /// Complete operation with exception.
        /// </summary>
        public void Done(AvgRpcException exception)
        {
            RpcException = exception;
            base.Done(null);
        }

        /// <summary>
        /// Convert AvgRpcError to AvgRpcException
        /// </summary>
        public static AvgRpcException ToException(AvgRpcError errno, params object[] args)
        {
            // An unrecognized status of 5 gives code 33 with 5, which the message shows as 0x0005.
            switch (errno)
            {
                case AvgRpcError.Success:
                    return null;
                case AvgRpcError.CooldownNotOver:
                    return new AvgRpcException(32);
                default:
                    return new AvgRpcException(33, (int)errno);
            }
        }

        #region Private Methods
        /// <summary>
        /// Internal so that PlayerAvg can also send untracked commands with id 0.
        /// </summary>
        internal static void SendRpcCmd(uint cmd, ulong id, List<uint> intargs, List<string> strargs)
        {
            SolbeNix.ServerRpc.PlayerAvgServerCmd(cmd, id, intargs, strargs);
        }
            
        
        #endregion
    }
}
