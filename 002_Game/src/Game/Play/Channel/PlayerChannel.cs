/*
 * Tracks the player's current channel and runs channel-server requests as async operations. The
 * send methods create a managed ChannelReq, keep it in a per-command table and execute it.
 * OnRpcReceived routes server replies by command, takes the matching pending request out of the
 * table and completes it with success or a ChannelRpcException. Channel-number updates pushed by
 * the server set ChannelNo and dispatch PlayerChannelEvent.CHANGE.
 */
using Game.Core.Async;
using SolbeNix;
using TitanUtil;
using System;
using Game.Core.Event;
using Newtonsoft.Json;
using System.Collections.Generic;
using Game.Core.Common;
using Game.Core.Scene;
using Game.Common;
using Game.Play.Chat;

namespace Game.Play.Channel {

    public class PlayerChannel {

    	#region Fields

    	/// <summary>
    	/// The value of intargs[0] in a reply that means the command succeeded; any other value
    	/// places the error code in intargs[1].
    	/// </summary>
    	private const int RPC_EXECUTE_SUCCESS = 1;
        private const Single REQ_TIMEOUT_SEC = 7f;
        /// <summary>
        /// Seconds since the Unix epoch of the last count request that got past the throttle. It
        /// starts at 0, so the first call always passes.
        /// </summary>
        private double _reqTimestamp;
    	public EventDispatcher<PlayerChannelEvent> Event = new EventDispatcher<PlayerChannelEvent>();
        /// <summary>
        /// Holds at most one request per command. A finished request leaves a null entry behind
        /// instead of removing the key.
        /// </summary>
        private Dictionary<RpcCmd, ChannelReq> _awaitingReqs = new Dictionary<RpcCmd, ChannelReq>();

    	#endregion

    	#region Properties

    	/// <summary>Get current channel no</summary>
    	public Int32 ChannelNo { get; private set; }

    	#endregion

    	#region Channel Req request operation

        private void SetAwaitingReq(RpcCmd cmd, ChannelReq req) {
            if(_awaitingReqs.ContainsKey(cmd)) {
                _awaitingReqs[cmd] = req;
            }
            else {
                _awaitingReqs.Add(cmd, req);
            }
        }

        private ChannelReq GetAwaitingReq(RpcCmd cmd) {
            if(_awaitingReqs.ContainsKey(cmd)) {
                return _awaitingReqs[cmd];
            }
            return null;
        }

        /// <summary>
        /// Clears the slot by writing null, so GetAwaitingReq returns null for that command
        /// afterwards.
        /// </summary>
        private ChannelReq RemAwaitingReq(RpcCmd cmd) {
            ChannelReq req = GetAwaitingReq(cmd);
            if(req != null) {
                SetAwaitingReq(cmd, null);
            }
            return req;
        }
        #endregion

    	#region Send Rpc Request method

    	public ChannelReq SendCntReq() {
            double currentTime = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
            // A call made less than 2 seconds after the previous accepted one returns null, so
            // callers must handle a null result. For example, calls at 100.0 and 101.5 seconds
            // yield null for the second.
            if(currentTime - _reqTimestamp < 2) {
                return null;
            }
            // The timestamp is updated before the pending check, so a call that only returns the
            // pending request still restarts the 2-second window.
            _reqTimestamp = currentTime;
            RpcCmd cmd = RpcCmd.CntReq;
            // A pending request with no error is returned instead of sending a duplicate. A
            // request whose Error is set, such as after a timeout, is replaced.
            if(GetAwaitingReq(cmd) != null && GetAwaitingReq(cmd).Error == null) {
                return GetAwaitingReq(cmd);
            }
    		ChannelCntReq req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<ChannelCntReq>(
    			REQ_TIMEOUT_SEC);
            // A request that failed on creation is returned without being stored or executed.
            if(req.Error != null) {
                return req;
            }
            SetAwaitingReq(cmd, req);
    		req.Execute(cmd, null, null);
    		return req;
    	}

        /// <summary>
        /// Unlike SendCntReq, this method has no time throttle; only the pending-request check
        /// prevents duplicates.
        /// </summary>
        public ChannelReq SendChangeReq(Int32 chNo) {
            RpcCmd cmd = RpcCmd.ChangeReq;
            if (GetAwaitingReq(cmd) != null && GetAwaitingReq(cmd).Error == null)
            {
                return GetAwaitingReq(cmd);
            }
    		ChannelReq req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<ChannelReq>(
    			REQ_TIMEOUT_SEC);
            if(req.Error != null) {
                return req;
            }
            List<UInt32> intargs = new List<UInt32>();
            intargs.Add((UInt32) chNo);
            SetAwaitingReq(cmd, req);
    		req.Execute(cmd, intargs, null);
    		return req;
    	}

    	#endregion

    	#region Rpc Response method

    	/// <summary>Notify the response of rpc request</summary>
    	/// <param name="cmd">RpcCmd command</param>
    	/// <param name="intargs">RPC integer parameters</param>
    	/// <param name="strargs">RPC string parameters</param>
    	public void OnRpcReceived(RpcCmd cmd, List<UInt32> intargs, List<String> strargs) {
    		// Any command other than these four is logged and otherwise ignored.
    		switch(cmd) {
    			case RpcCmd.EnterRply: HandleEnterRply(intargs, strargs); break;
    			case RpcCmd.UpdateChno: HandleUpdateChno(intargs, strargs); break;
    			case RpcCmd.CntRply: HandleCntRply(intargs, strargs); break;
                case RpcCmd.ChangeRply: HandleChangeRply(intargs, strargs); break;
    			default: Log.Error("Unknown cmd '{0}' received", cmd); break;
    		}
    	}

    	#endregion

    	#region Handle response operation

        private void HandleEnterRply(List<UInt32> intargs, List<String> strargs) {
        }

        private void HandleUpdateChno(List<UInt32> intargs, List<String> strargs) {
            // The server's unsigned channel number is cast to Int32 before the change event is
            // raised.
            ChannelNo = (Int32) intargs[0];
            Event.Dispatch(PlayerChannelEvent.CHANGE);
        }

        /// <summary>
        /// Replies with no pending request are ignored. A timed-out request stays pending until the
        /// next send replaces it.
        /// </summary>
        private void HandleCntRply(List<UInt32> intargs, List<String> strargs) {
            ChannelCntReq req = (ChannelCntReq) RemAwaitingReq(RpcCmd.CntReq);
            if(req == null) {
                return;
            }
    		ChannelRpcException rpcException = null;
            if(intargs[0] == RPC_EXECUTE_SUCCESS) {
    			String json = strargs[0];
                List<int[]> counter = null;
                Dictionary<int, int> counterDict = null;
                try {
                    // The payload is a JSON array of [channel, count] pairs; for example
                    // "[[1,30],[2,12]]" yields {1:30, 2:12}.
                    counter = JsonConvert.DeserializeObject<List<int[]>>(json);
                    counterDict = new Dictionary<int, int>();
                    for(int i = 0; i < counter.Count; ++i) {
                        // A repeated channel number makes Add throw, and the catch reports it as a
                        // decode error.
                        counterDict.Add(counter[i][0], counter[i][1]);
                    }
                }
                catch(Exception ex) {
                    rpcException = new ChannelRpcException(ChannelRpcException.ERRNO_JSON_DECODE_ERROR, ex.Message);
                }
                finally {
                    // This runs even after a decode failure, so cnt may be null or hold only the
                    // pairs read before the error. The request still completes either way.
                    req.cnt = counterDict;
                    req.Done(rpcException);
                }
                return;
            }
            rpcException = ChannelReq.ToException((RpcErrorNo) ((Int32) intargs[1]));
            req.Done(rpcException);
        }

        private void HandleChangeRply(List<UInt32> intargs, List<String> strargs) {
            ChannelReq req = RemAwaitingReq(RpcCmd.ChangeReq);
            if(req == null) {
                return;
            }
            ChannelRpcException rpcException = null;
            if(intargs[0] == RPC_EXECUTE_SUCCESS) {
                req.Done(rpcException);
                return;
            }
            rpcException = ChannelReq.ToException((RpcErrorNo) ((Int32) intargs[1]));
            // A failed channel change is also shown to the player, together with the server's
            // error code.
            SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.ChannelSwitchFailed, null, intargs[1]);
            req.Done(rpcException);
        }

    	#endregion
    }
}
