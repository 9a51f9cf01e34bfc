/*
 * Holds the client-side state of one character interaction and exchanges it with the server by
 * RPC. Callers start requests through the Send methods, and each one creates a managed async op
 * with a 7-second timeout and sends its command. Server replies arrive in OnClientCmdReceived,
 * which stores the reply data, raises events on Event and then completes the matching op. An info
 * reply flows into SetInteraction and a result reply into SetResult, and listeners read the
 * properties after DATA_READY or RECEIVE_RESULT. SendStartReq clears the bonus lists, so the next
 * result reply refills them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Game.Core.Event;
using Game.Core.Scene;
using Game.Core.Common;
using Game.Core.Async;

namespace Game.Play.Interaction
{
    /// <summary>
    /// 互动
    /// </summary>
    public sealed class PlayerInteraction
    {
        public EventDispatcher<InteractionEvent> Event = new EventDispatcher<InteractionEvent>();

        // 是否为GM模式
        public bool IsGmMode;

        // 互动角色id
        private int _charId;
        public int CharId{ get { return _charId;} }

        // 最终结尾类型
		private int _relationship;
        public int Relationship{ get{ return _relationship;}}

        // 总次数
        private int _targetScore;
        public int TargetScore{ get{ return _targetScore;}}

        // 已完成进度
        private int _curScore;
        /// <summary>
        /// Negative values are clamped to zero, so setting -3 stores 0. SCORE_ON_CHANGE is raised
        /// on every set, even when the stored value does not change.
        /// </summary>
        public int CurScore{ get{ return _curScore;}
            set{
                _curScore = value;
                if (_curScore < 0)
                    _curScore = 0;
                Event.Dispatch (InteractionEvent.SCORE_ON_CHANGE, new InteractionEvent ());
            }
        }

        // 结算之后预期的总感情值
        private int _nextAvg = 0;
        public int NextAvg{ get{ return _nextAvg;} }

        // 加成部分
        private List<BonusData> _attrsBonus;
        public List<BonusData> AttrsBonus
        {
            get { return _attrsBonus; }
        }
        //道具加成部分
        private List<BonusData> _itemsBonus;
        public List<BonusData> ItemsBonus
        {
            get { return _itemsBonus; }
        }

        // 设置互动信息
        void SetInteraction(List<uint> intArgs)
        {
            // intArgs[0] holds the errno that the caller has already checked. The info reply
            // carries the character id at index 1, a GM flag (1 means on) at index 2, the target
            // score at index 3 and the relationship value at index 4.
            _charId = (int)intArgs[1];
            IsGmMode = intArgs[2] == 1;
            _targetScore = (int)intArgs[3];
            _relationship = (int)intArgs[4];
            // The score is reset through the field, not the property, so no SCORE_ON_CHANGE is
            // raised here. Listeners learn of the new state from DATA_READY instead.
            _curScore = 0;
            this.Event.Dispatch(InteractionEvent.DATA_READY, new InteractionEvent());
        }

        // 设置交换信息
        void SetResult(List<uint> intArgs, List<string> strArgs)
        {
            // Index 1 of the result reply is the expected total affection after settlement.
            // strArgs[0] and strArgs[1] hold JSON arrays of attribute bonuses and item bonuses.
            _nextAvg = (int)intArgs[1];
            _attrsBonus = JsonConvert.DeserializeObject<List<BonusData>>(strArgs[0]);
            _itemsBonus = JsonConvert.DeserializeObject<List<BonusData>>(strArgs[1]);
            this.Event.Dispatch(InteractionEvent.RECEIVE_RESULT, new InteractionEvent());
        }

        // 夜间互动要在Player里载入，不能在scene关闭时销毁
        public void OnDestroy()
        {
        }

        // 发送获取数据请求
        public InteractionRpcReq SendInfoReq()
        {
            var req = SendServerReq(InteractionRpcCmd.InfoReq, null, null);
            return req;
        }

        // 发送开始请求
        public InteractionRpcReq SendStartReq()
        {
            // Until a new result reply arrives, AttrsBonus and ItemsBonus read as null rather than
            // keeping the previous round's values.
            _attrsBonus = null;
            _itemsBonus = null;
            var req = SendServerReq(InteractionRpcCmd.StartReq, null, null);
            return req;
        }

        // 发送使用道具请求
        public InteractionRpcReq SendItemReq(int itemId)
        {
            var intArgs = new List<uint>();
            intArgs.Add((uint) itemId);
            var req = SendServerReq(InteractionRpcCmd.UseItemReq, intArgs, null);
            return req;
        }

        // 发送本地分数给服务器
        public InteractionRpcReq SendScore(int score, int time)
        {
            var intArgs = new List<uint>();
            intArgs.Add((uint) score);
            intArgs.Add((uint)time);
            var req = SendServerReq(InteractionRpcCmd.SendScore, intArgs, null);
            return req;
        }

        // 发送请求
        public InteractionRpcReq SendServerReq(InteractionRpcCmd cmd, List<uint> intArgs, List<string> strArgs)
        {
            // If the new op already reports an Error, the command is not sent and the failed op is
            // returned for the caller to inspect.
            var req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<InteractionRpcReq>(7f);
            if (req.Error == null)
                req.Execute(cmd, intArgs, strArgs);
            return req;
        }

        #region RPC Callback
        public void OnClientCmdReceived(InteractionRpcCmd cmd, ulong id, List<uint> intArgs, List<string> strArgs)
        {
            // Every reply starts with its errno at index 0; the remaining indices depend on the
            // command.
            var errno = (InteractionRpcErrno)intArgs[0];
            if (errno != InteractionRpcErrno.Success)
            {
                switch (errno)
                {
                    // AlreadyOver still carries the character id and GM flag, which are kept
                    // without raising any event. ToInteractionException maps this errno to no
                    // exception, so the request completes as successful.
                    case InteractionRpcErrno.AlreadyOver:
                        _charId = (int)intArgs[1];
                        IsGmMode = intArgs[2] == 1;
                        break;
                    case InteractionRpcErrno.NoPermission:
                        Event.Dispatch(InteractionEvent.NO_PERMISSION, new InteractionEvent ());
                        break;
                }
            }
            else
            {
                switch (cmd)
                {
                    // StartRply and UseItemRply change no state here; they only complete their
                    // request below.
                    case InteractionRpcCmd.InfoRply:
                        SetInteraction(intArgs);
                        break;
                    case InteractionRpcCmd.StartRply:
                        break;
                    case InteractionRpcCmd.SendResult:
                        SetResult(intArgs, strArgs);
                        break;
                    case InteractionRpcCmd.UseItemRply:
                        break;
                    case InteractionRpcCmd.GmStart:
                        // A GM start switches straight to the routine scene, passing home and
                        // interaction as its scene arguments.
                        SingletonBase<SceneManager>.Instance.SwitchScene("routine", new[] { "home", "interaction"});
                        break;
                }
            }

            // 处理回调
            if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
            {
                var req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<InteractionRpcReq>(id);
                req.Done(InteractionRpcReq.ToInteractionException(errno));
            }
        }

        #endregion
    } // class
} // namespace
