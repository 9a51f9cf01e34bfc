/*
 * Tracks the player's token data as received from the server: which exchanges are open and their
 * remaining time, how many of each token is held, and which token achievement rewards were already
 * received. Server replies arrive through OnClientCmdReceived, which merges them into the three
 * collections and dispatches numbered events: 1 for exchange data, 2 for a reward reply, 3 for
 * removed exchanges and 4 for pushed token counts. Requests go out as managed async ops with a 7
 * second timeout. After an exchange reply with finish set, a coroutine on the Player polls the
 * open exchanges and re-requests the data once any remaining time has run out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Form;
using Game.Form.Row;
using Game.Form.Table;
using Newtonsoft.Json;
using SolbeNix;
using UnityEngine;

namespace Game.Play.TokenSystem
{
    public class PlayerTokenSystem
    {
        public PlayerTokenSystem()
        {
            _enableExchangeTimeLeftData = new Dictionary<int, int>();
            _tokenCountData = new Dictionary<int, int>();
            _receivedRewardData = new List<int>();
            _getDataTime = 0;
            Event = new EventDispatcher<TokenSystemEvent>();
            _sentRpcToGetData = false;
        }
        private bool SentRpcToGetData { get { return _sentRpcToGetData; } }
        public EventDispatcher<TokenSystemEvent> Event { get; private set; }

        /// <summary>
        /// True while any exchange is open. The check coroutine ends once this turns false.
        /// </summary>
        public bool IsEnable { get { return _enableExchangeTimeLeftData.Count > 0; } }

        public int GetTokenCount(int id) { return _tokenCountData.ContainsKey(id) ? _tokenCountData[id] : 0; }
        /// <summary>
        /// Takes the first key in the dictionary's enumeration order, which is not sorted, and
        /// returns 0 when no exchange is open. GetEnableExchangeIDs gives ascending order.
        /// </summary>
        public int GetEnableExchangeID()
        {
            List<int> ids = new List<int>(_enableExchangeTimeLeftData.Keys);
            return ids.Count > 0 ? ids[0] : 0;
        }
        public List<int> GetEnableExchangeIDs()
        {
            List<int> ids = new List<int>(_enableExchangeTimeLeftData.Keys);
            ids.Sort();
            return ids;
        }
        /// <summary>
        /// Expects the design table to have a row for id. The reward counts as claimable once the
        /// held count of that row's token reaches needCount: 10 held against needCount 10 returns
        /// true, 9 returns false. Whether the reward was already received is not checked here.
        /// </summary>
        public bool CanGetAchievementReward(int id)
        {
            TokenAchievementDesignTable taTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<TokenAchievementDesignTable>();
            TokenAchievementDesignData taData = taTable.GetDesignData(id);
            int tokenCount = GetTokenCount(taData.token);
            if (tokenCount >= taData.needCount)
            {
				return true;
            }
            return false;
        }

        public bool IsReceivedTokenAchievementData(int id)
        {
            return _receivedRewardData.Contains(id);
        }

        public List<TokenAchievementDesignData> GetDatasByTokenID(int token)
        {
            TokenAchievementDesignTable taTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<TokenAchievementDesignTable>();
            List<TokenAchievementDesignData> datas = taTable.GetDatasByTokenID(token);
            // Sorts the rows in place. Rewards not yet received come first, then each group is
            // ordered by ascending needCount. For example, A (need 5, received), B (need 20) and C
            // (need 10) come out as C, B, A.
            datas.Sort((x, y) =>
            {
                bool isXReceived = IsReceivedTokenAchievementData(x.id);
                bool isYReceived = IsReceivedTokenAchievementData(y.id);
                if (isXReceived && !isYReceived)
                    return 1;
                else if (!isXReceived && isYReceived)
                    return -1;
                else
                {
                    if (x.needCount < y.needCount)
                        return -1;
                    else if (x.needCount > y.needCount)
                        return 1;
                    else return 0;
                }
            });
            return datas;
        }

        public void OnClientCmdReceived(TokenSystemRpc cmd, ulong id, TokenSystemRpcErrno errno, string json)
        {
            // Exchange replies merge into the existing maps rather than replacing them. Values
            // from several replies build up, and a later reply overwrites only the keys it
            // carries.
            if (cmd == TokenSystemRpc.GetTokenExchangeReply)
            {
                if (errno == TokenSystemRpcErrno.Success)
                {
                    TokenExchangeRpcDecodeStruct decodeStruct = JsonConvert.DeserializeObject<TokenExchangeRpcDecodeStruct>(json);
                    if (decodeStruct.exchange != null)
                    {
                        foreach (var kvp in decodeStruct.exchange)
                        {
                            _enableExchangeTimeLeftData[kvp.Key] = kvp.Value;
                        }
                    }
                    if (decodeStruct.token != null)
                    {
                        foreach (var kvp in decodeStruct.token)
                        {
                            _tokenCountData[kvp.Key] = kvp.Value;
                        }
                    }
                    if (decodeStruct.reward != null)
                    {
                        foreach (var token in decodeStruct.reward)
                        {
                            if (!_receivedRewardData.Contains(token))
                                _receivedRewardData.Add(token);
                        }
                    }
                    // Only a reply with finish set records the time that remaining exchange times
                    // are measured from. The coroutine starts only on the first such reply,
                    // because the flag stays true afterwards.
                    if (decodeStruct.finish)
                    {
                        _getDataTime = Time.realtimeSinceStartup;
                        if (!SentRpcToGetData)
                        {
                            _sentRpcToGetData = true;
                            StartCheckCoroutine();
                        }
                    }
                }
                // The pending request is completed and event 1 dispatched whatever the errno was,
                // with a null exception for Success and NoEnableData. If the request is no longer
                // managed, no event is dispatched.
                if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
                {
                    var req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<GetTokenExchangeDataRpcRequest>(id);
                    req.Done(TokenSystemRpcRequest.ToException(errno));
                    this.Event.Dispatch(1, new TokenSystemEvent(TokenSystemRpcRequest.ToException(errno)));
                }
            }
            else if (cmd == TokenSystemRpc.GetTokenRewardReply)
            {
                // The reply body is the reward id as text. It is parsed before the errno check, so
                // it also rides on a failure event as its Value.
                int id2 = Convert.ToInt32(json);
                if (errno == TokenSystemRpcErrno.Success)
                {
                    if (!_receivedRewardData.Contains(id2))
                        _receivedRewardData.Add(id2);
                }
                if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
                {
                    var req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<GetTokenRewardRpcRequest>(id);
                    req.Done(TokenSystemRpcRequest.ToException(errno));
                    this.Event.Dispatch(2, new TokenSystemEvent(TokenSystemRpcRequest.ToException(errno),id2));
                }
            }
            else if (cmd == TokenSystemRpc.RemoveEnableExchangeReply)
            {
                if (errno == TokenSystemRpcErrno.Success)
                {
                    // The body is a JSON list of exchange ids to drop. Removing the last one makes
                    // IsEnable false, which ends the check coroutine on its next pass.
                    List<int> data2 = JsonConvert.DeserializeObject<List<int>>(json);
                    for (int i = 0; i < data2.Count; i++)
                    {
                        _enableExchangeTimeLeftData.Remove(data2[i]);
                    }
                    this.Event.Dispatch(3);
                }
            }
            else if (cmd == TokenSystemRpc.AddTokenCount)
            {
                // Pushed by the server with no pending request, so it only updates counts and
                // raises event 4.
                var data = JsonConvert.DeserializeObject<Dictionary<int, int>>(json);
                if (data != null)
                {
                    foreach (var kvp in data)
                    {
                        _tokenCountData[kvp.Key] = kvp.Value;
                    }
                }
                this.Event.Dispatch(4);
            }
        }

        public GetTokenExchangeDataRpcRequest SendTokenExchangeDataData()
        {
            // The op is sent only if creating it left no Error. It is returned either way, so
            // callers check Error or wait for IsDone.
            var req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<GetTokenExchangeDataRpcRequest>(7.0f);
            if (null == req.Error)
            {
                req.Execute();
            }
            return req;
        }

        public GetTokenRewardRpcRequest GetRewardRpcRequest(int rewardID)
        {
            var req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<GetTokenRewardRpcRequest>(7.0f);
            if (null == req.Error)
            {
                req.Execute(rewardID);
            }
            return req;
        }
        /// <summary>
        /// Keeps the enumerator in _checkCoroutine so StopCheckCoroutine can stop that same
        /// instance.
        /// </summary>
        private void StartCheckCoroutine()
        {
            if (_checkCoroutine == null)
            {
                _checkCoroutine = CheckCoroutine();
            }
            SingletonBase<Player>.Instance.StartCoroutine(_checkCoroutine);      
        }
        private void StopCheckCoroutine()
        {
            if (_checkCoroutine != null)
            {
                SingletonBase<Player>.Instance.StopCoroutine(_checkCoroutine);
                _checkCoroutine = null;
            }
        }
        /// <summary>
        /// Every 1.1 seconds, compares the seconds since the last finished data reply with each
        /// exchange's remaining time. When any has run out, it re-requests the data and waits for
        /// that request to finish before pausing again. For example, with data recorded at 100 s
        /// and a remaining time of 30, at 131 s the elapsed time is 31 &gt; 30 and a request is
        /// sent.
        /// </summary>
        private IEnumerator CheckCoroutine()
        {
            while (true)
            {
                if (IsEnable == false)
                {
                    // Clearing the field lets a later StartCheckCoroutine build a fresh enumerator
                    // instead of reusing a finished one.
                    _checkCoroutine = null;
                    yield break;
                }
                bool sendRpc = false;
                foreach (var timeLeft in _enableExchangeTimeLeftData.Values)
                {
                    float elapsedTime = Time.realtimeSinceStartup - _getDataTime;
                    if (elapsedTime > timeLeft)
                    {
                        sendRpc = true;
                        break;
                    }
                }
                if (sendRpc)
                {
                    var req = SendTokenExchangeDataData();
                    while (!req.IsDone)
                    {
                        yield return null;
                    }
                }
                yield return new WaitForSeconds(1.1f);
            }
        }

        /// <summary>
        /// Exchange id to remaining time in seconds, measured from _getDataTime.
        /// </summary>
        private Dictionary<int, int> _enableExchangeTimeLeftData;
        /// <summary>
        /// Token id to count held. Ids not present read as 0 through GetTokenCount.
        /// </summary>
        private Dictionary<int, int> _tokenCountData;
        /// <summary>
        /// Achievement ids whose reward was received. Ids are only added, and never twice.
        /// </summary>
        private List<int> _receivedRewardData;

        /// <summary>
        /// Time.realtimeSinceStartup at the last exchange reply that had finish set.
        /// </summary>
        private float _getDataTime;
        private bool _sentRpcToGetData;
        private IEnumerator _checkCoroutine;
    }

    public class GetTokenExchangeDataRpcRequest : TokenSystemRpcRequest
    {
        public GetTokenExchangeDataRpcRequest(ulong id, float timeout) : base(id, timeout) { }
        protected override void OnExecute(params object[] args)
        {
            SendOwnershipServerCmd(TokenSystemRpc.GetTokenExchangeReq, Id, new List<uint>());
        }
    }

    public class GetTokenRewardRpcRequest : TokenSystemRpcRequest
    {
        public GetTokenRewardRpcRequest(ulong id, float timeout) : base(id, timeout) { }
        protected override void OnExecute(params object[] args)
        {
            int rewardID = (int)args[0];
            // The reward id goes to the server as the single uint argument.
            SendOwnershipServerCmd(TokenSystemRpc.GetTokenRewardReq, Id, new List<uint>() { (uint)rewardID });
        }
    }

    public class TokenSystemRpcRequest : AsyncOpBase
    {
        public TokenSystemRpcRequest(ulong id, float timeout) : base(id, timeout) { }
        /// <summary>
        /// Lazily turns an internal op failure into a TokenSystemException. Internal error number 4
        /// becomes ERROR_RPC_OP_TIMEOUT, and any other becomes ERROR_RPC_OP_ERROR carrying its
        /// text. An exception already set by Done takes precedence.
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
                            RpcException = new TokenSystemException(TokenSystemException.ERROR_RPC_OP_TIMEOUT);
                            break;
                        default:
                            RpcException = new TokenSystemException(TokenSystemException.ERROR_RPC_OP_ERROR, InternalError.ToString());
                            break;
                    }
                }
                return RpcException;
            }
        }
        protected override void OnExecute(params object[] args) { }
        protected TokenSystemException RpcException { get; private set; }
        /// <summary>
        /// Completes the base op with no error and keeps the RPC-level exception here, so Error
        /// reports the server result rather than a generic op failure.
        /// </summary>
        public void Done(TokenSystemException exception)
        {
            this.RpcException = exception;
            base.Done(null);
        }

        /// <summary>
        /// Success and NoEnableData both map to null, so a reply with no data counts as success.
        /// Values without a case fall to ERROR_RPC_UNKNOWN_ERROR, with the errno as its argument.
        /// </summary>
        public static TokenSystemException ToException(TokenSystemRpcErrno errno, params object[] args)
        {
            switch (errno)
            {
                case TokenSystemRpcErrno.Success:
                    return null;
                case TokenSystemRpcErrno.DontHaveDesignData:
                    return new TokenSystemException(TokenSystemException.ERROR_RPC_DONT_HAVE_DESIGN_DATA);
                case TokenSystemRpcErrno.GaveReward:
                    return new TokenSystemException(TokenSystemException.ERROR_RPC_GAVE_REWARD);
                case TokenSystemRpcErrno.NoEnableData:
                    return null;
                case TokenSystemRpcErrno.TokenConutNotEnough:
                    return new TokenSystemException(TokenSystemException.ERROR_RPC_TOKEN_COUNT_NOT_NOT_ENOUGH);
                case TokenSystemRpcErrno.AddItemFailure:
                    return new TokenSystemException(TokenSystemException.ERROR_RPC_ADD_ITEM_FAILUTE);
                //Client
                case TokenSystemRpcErrno.CooldownNotOver:
                    return new TokenSystemException(TokenSystemException.ERROR_RPC_COOLDOWN_NOT_OVER);
                default:
                    return new TokenSystemException(TokenSystemException.ERROR_RPC_UNKNOWN_ERROR, errno);
            }
        }

        protected static void SendOwnershipServerCmd(TokenSystemRpc cmd, ulong id, List<uint> intargs)
        {
            ServerRpc.PlayerTokenSystemServerCmd((uint)cmd, id, intargs);
        }
    }

    /// <summary>
    /// Shape of the GetTokenExchangeReply JSON. Any collection may be absent and is then skipped.
    /// exchange maps exchange id to remaining seconds, token maps token id to count, and reward
    /// lists received achievement ids.
    /// </summary>
    public class TokenExchangeRpcDecodeStruct
    {
        public TokenExchangeRpcDecodeStruct() { }
        public Dictionary<int, int> exchange { get; set; }
        public Dictionary<int, int> token { get; set; }
        public List<int> reward { get; set; }
        public bool finish { get; set; }
    }
}
