/*
 * Holds client-side state for the assist, poke, daily and job missions and keeps it in sync with
 * the mission server by request/reply RPC. Each Send method creates a managed MissionRpcReq with a
 * timeout of 7 and executes it only if no error is reported at creation. Replies arrive through
 * OnClientCmdReceived, which checks the errno and routes successful replies to a private handler.
 * The handler updates the cached fields and, for most replies, dispatches a MissionEvent; after
 * that the matching operation is found by id and completed. Getters hand out the cached objects
 * themselves, so callers share the instances the handlers update.
 */
using System;
using System.Collections.Generic;
using Game.Common;
using SolbeNix;
using TitanUtil;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Scene;
using Newtonsoft.Json;

namespace Game.Play.Mission
{
    /// <summary>
    /// player mission module: assist, daily and job missions
    /// </summary>
    public sealed class PlayerMission
    {
        // mission module ----------------------------
        private bool _hasNewAssist;
        /// <summary>
        /// This is the raw count from the last poll reply. HasNewAssist is derived from it, but the
        /// flag can also be changed on its own through its setter.
        /// </summary>
        private int _newAssist;
        private bool _hasAssistFinished;
        private bool _previousSuccess;
        /// <summary>
        /// AssistInfo replaces this object wholesale, so references handed out earlier by
        /// AssistMission keep pointing at the old object.
        /// </summary>
        private MissionInfo _assistMission;
        /// <summary>
        /// AssistPokeInfo replaces this object and AssistPoke appends to it. The initial instance
        /// already has an empty slot list, so a poke that arrives before any poke info still has a
        /// list to add to.
        /// </summary>
        private PokeInfo _pokeInfo;
        /// <summary>
        /// This list is only cleared and refilled in place, so the list returned by DailyMission
        /// stays the live one.
        /// </summary>
        private List<MissionInfo> _dailyMission;
        /// <summary>
        /// Job-operation replies update this object field by field and keep the same instance.
        /// </summary>
        private JobInfo _jobInfo;
        /// <summary>
        /// Job-check replies update this object field by field and keep the same instance.
        /// </summary>
        private JobAvg _jobAvg;
        // ------------------------------------------

        public PlayerMission()
        {
            _hasNewAssist = false;
            _newAssist = 0;
            _hasAssistFinished = false;
            _previousSuccess = false;
            _assistMission = new MissionInfo();
            _pokeInfo = new PokeInfo();
            _dailyMission = new List<MissionInfo>();
            _jobInfo = new JobInfo();
            _jobAvg = new JobAvg();

            // The dispatcher is created once here; the handlers below send their MissionEventType
            // ids through it.
            Event = new EventDispatcher<MissionEvent>();
        }

        /// <summary>
        /// mission module event
        /// </summary>
        public EventDispatcher<MissionEvent> Event { get; private set; }//固定事件监听器Event


        public bool HasNewAssist
        {
            get { return _hasNewAssist; }
            // The setter lets callers clear or set the flag without changing NewAssist.
            set { _hasNewAssist = value; }
        }

        public int NewAssist
        {
            get { return _newAssist; }
        }

        public bool HasAssistFinished
        {
            get { return _hasAssistFinished; }
            set { _hasAssistFinished = value; }
        }

        public bool IsPreviousSuccess
        {
            get { return _previousSuccess; }
        }
        
        public MissionInfo AssistMission
        {
            get { return _assistMission; }
        }

        public PokeInfo PokeInfo
        {
            get { return _pokeInfo; }
        }

        public bool HasAssistRewardOrPoke
        {
            get {
                // Status is stored as an int, so the enum is cast for the comparison. The result
                // is true only for Success or Rewarded.
                int assistStatus = _assistMission.status;
                return (assistStatus == (int)MissionStatus.Success) ||
                       (assistStatus == (int)MissionStatus.Rewarded);
            }
        }

        public List<MissionInfo> DailyMission
        {
            get { return _dailyMission; }
        }

        public bool HasDailyReward
        {
            get
            {
                // The scan returns at the first Success entry, and an empty list gives false.
                // Rewarded entries do not count here, unlike in HasAssistRewardOrPoke.
                for (int i = 0; i < _dailyMission.Count; i++)
                {
                    if (_dailyMission[i].status == (int)MissionStatus.Success)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public JobInfo JobInfo
        {
            get { return _jobInfo; }
        }
        public JobAvg jobAvg
        {
            get { return _jobAvg; }
        }

       
        /// <summary>
        /// send assist poll request : fire and forget
        /// </summary>
        public MissionRpcReq SendAssistPollReq()
        {
            // The managed op is registered under its own id. Execute is skipped if creation
            // already reports an error, but the op is returned either way so that callers can
            // inspect it.
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<MissionRpcReq>(7f);
            if ( op.Error == null){
                op.Execute(MissionRpcCmd.AssistPollReq,null,null);
            }
            return op;
        }
        
        /// <summary>
        /// send assist info request : 
        /// </summary>
        public MissionRpcReq SendAssistInfoReq()
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<MissionRpcReq>(7f);
            if ( op.Error == null){
                op.Execute(MissionRpcCmd.AssistInfoReq,null,null);
            }
            return op;
        }

        /// <summary>
        /// send assist poke info request :
        /// </summary>
        public MissionRpcReq SendAssistPokeInfoReq()
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<MissionRpcReq>(7f);
            if ( op.Error == null){
                op.Execute(MissionRpcCmd.AssistPokeInfoReq,null,null);
            }
            return op;
        }

        /// <summary>
        /// send assist poke request : 
        /// slot: slot index
        /// </summary>
        public MissionRpcReq SendAssistPokeReq(int slot)
        {
            // The slot is sent as the single integer argument. A negative slot wraps to a large
            // unsigned value through the unchecked cast.
            List<UInt32> list = new List<UInt32>();
            list.Add((UInt32)slot);
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<MissionRpcReq>(7f);
            if ( op.Error == null){
                op.Execute(MissionRpcCmd.AssistPokeReq, list, null);
            }
            return op;
        }

        /// <summary>
        /// send assist reward request : 
        /// </summary>
        public MissionRpcReq SendAssistRewardReq()
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<MissionRpcReq>(7f);
            if ( op.Error == null){
                op.Execute(MissionRpcCmd.AssistRewardReq,null,null);
            }
            return op;
        }

        /// <summary>
        /// SendDailyInfoReq: request all missions infomation 
        /// </summary>
        public MissionRpcReq SendDailyInfoReq()
        {
            // The reply carries the full daily list, which DailyInfo then reorders.
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<MissionRpcReq>(7f);
            if ( op.Error == null){
                op.Execute(MissionRpcCmd.DailyInfoReq,null,null);
            }
            return op;
        }


        /// <summary>
        /// send daily mission reward request :
        /// missionID: mssion id of reward
        /// </summary>
        public MissionRpcReq SendDailyRewardReq(int missionID)
        {
            // The mission id is sent as the single integer argument, with the same unchecked cast
            // as the slot.
            List<UInt32> list = new List<UInt32>();
            list.Add((UInt32)missionID);
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<MissionRpcReq>(7f);
            if ( op.Error == null){
                op.Execute(MissionRpcCmd.DailyRewardReq, list, null);
            }
            return op;
        }

        /// <summary>
        ///	send job operation request :
        /// operation: job action
        /// jobType: job type
        /// </summary>
        public MissionRpcReq SendJobOperateReq(int operation, int jobType)
        {
            // Operation goes at index 0 and job type at index 1 of the integer arguments.
            List<UInt32> list = new List<UInt32>();
            list.Add((UInt32)operation);
            list.Add((UInt32)jobType);
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<MissionRpcReq>(7f);
            if ( op.Error == null){
                op.Execute(MissionRpcCmd.JobOperateReq, list, null);
            }
            return op;
        }

        /// <summary>
        /// player job info check:
        /// </summary>
        public MissionRpcReq SendJobCheckReq()
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<MissionRpcReq>(7f);
            if ( op.Error == null){
                op.Execute(MissionRpcCmd.JobCheckReq, null, null);
            }
            return op;
        }


        /// <summary>
        /// client rpc cmd receive callback
        /// </summary>
        public void OnClientCmdReceived(MissionRpcCmd cmd, ulong id, List<UInt32> intArgs, List<string> strArgs)
        {
            // Index 0 of every reply is the errno, so intArgs must not be empty. The handlers read
            // their own data from index 1 onward.
            MissionRpcErrno errno = (MissionRpcErrno)intArgs[0];

            // variables
            int subErrorPara = 0;

            // When the errno is a failure, no handler runs, so cached state and events stay
            // unchanged and only the operation is completed with the error.
            if (errno == MissionRpcErrno.Success)
            {
                switch (cmd)
                {
                    case MissionRpcCmd.AssistPollRply:
                        AssistPoll(intArgs, strArgs);
                        break;
                    case MissionRpcCmd.AssistInfoRply:
                        AssistInfo(intArgs, strArgs);
                        break;
                    case MissionRpcCmd.AssistPokeInfoRply:
                        AssistPokeInfo(intArgs, strArgs);
                        break;
                    case MissionRpcCmd.AssistPokeRply:
                        AssistPoke(intArgs, strArgs);
                        break;
                    case MissionRpcCmd.AssistRewardRply:
                        AssistReward(intArgs, strArgs);
                        break;
                    case MissionRpcCmd.DailyInfoRply:
                        DailyInfo(intArgs, strArgs);
                        break;
                    case MissionRpcCmd.DailyRewardRply:
                        DailyReward(intArgs, strArgs);
                        break;
                    case MissionRpcCmd.JobOperateRply:
                        JobOperation(intArgs, strArgs);
                        break;
                    case MissionRpcCmd.JobCheckRply:
                        JobCheck(intArgs, strArgs);
                        break;
                    default:
                        // An unknown command that comes with a success errno is logged, but its
                        // operation is still completed below.
                        Log.Error("Unexpected Command -- {0}", cmd);
                        break;
                }
            }

            // any request is done, no mater success or not

            if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
            {
                // The handlers run before this point, so the fields already hold the reply data
                // when the op is completed. A reply whose id has no managed op only updates state.
                var op = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<MissionRpcReq>(id);
                //if errno succeeded, MissionException is null
                //else set up missionException;
                op.Done( MissionRpcReq.ToMissionException(errno,subErrorPara) );

            }
        }

        /// <summary>
        /// request: player has new assist
        /// </summary>
        private void AssistPoll(List<UInt32> intArgs, List<string> strArgs)
        {
            // The cast from UInt32 to Int32 wraps values above Int32.MaxValue to negatives. Any
            // nonzero count, including a negative one, sets the flag.
            _newAssist = (Int32)intArgs[1];
            _hasNewAssist = (_newAssist == 0 )? false : true;
            Event.Dispatch(MissionEventType.POLL_ASSIST, new MissionEvent());
        }

        /// <summary>
        /// request: get player assist infomation
        /// </summary>
        private void AssistInfo(List<UInt32> intArgs, List<string> strArgs)
        {
            // The JSON in strArgs[0] replaces the assist object instead of merging into it, so
            // fields missing from the JSON take default values.
            _assistMission = JsonConvert.DeserializeObject<MissionInfo>(strArgs[0]);
            // Fires ASSIST_INFO, the same event id as AssistPoll, so listeners cannot tell the
            // two replies apart.
            Event.Dispatch(MissionEventType.ASSIST_INFO, new MissionEvent());
        }


        /// <summary>
        /// player poke init infomation
        /// </summary>
        private void AssistPokeInfo(List<UInt32> intArgs, List<string> strArgs)
        {
            // This replaces the poke info, including its slot list, and dispatches no event, so
            // callers only see the result by waiting on the op.
            _pokeInfo = JsonConvert.DeserializeObject<PokeInfo>(strArgs[0]);
        }

        /// <summary>
        /// user poke red star
        /// </summary>
        private void AssistPoke(List<UInt32> intArgs, List<string> strArgs)
        {
            int slot = (Int32)intArgs[1];
            // The slot is appended without a duplicate check, so a repeated reply adds it twice.
            _pokeInfo.slot.Add(slot);
            //show change on scene, not record here
            ShowAttrChangeNotice(strArgs[0]);
            ShowItemChangeNotice(strArgs[1]);
            // The slot is boxed into Value1 for listeners, and Value2 is null.
            Event.Dispatch(MissionEventType.POKE_SLOT_SELECT, new MissionEvent(slot, null));
        }

        /// <summary>
        /// player assist reward
        /// </summary>
        private void AssistReward(List<UInt32> intArgs, List<string> strArgs)
        {
            //  attr change, show change on scene
            ShowAttrChangeNotice(strArgs[0]);
            //  item change,show change on scene, update item
            ShowItemChangeNotice(strArgs[1]);
            Event.Dispatch(MissionEventType.ASSIST_REWARD, new MissionEvent());
        }



        /// <summary>
        /// player daily mission info
        /// </summary>
        private void DailyInfo(List<UInt32> intArgs, List<string> strArgs)
        {
            _dailyMission.Clear();
            // strArgs[0] must be a JSON array of missions. It is sorted into _dailyMission before
            // DAILY_INFO fires, so listeners see the ordered list.
            DailyMissionOrderHandle(strArgs[0]);
            Event.Dispatch(MissionEventType.DAILY_INFO, new MissionEvent());
        }

        /// <summary>
        /// player daily reward
        /// </summary>
        private void DailyReward(List<UInt32> intArgs, List<string> strArgs)
        {
            // The reply layout is: strArgs[0] is the full refreshed daily list, strArgs[1] the
            // attribute changes and strArgs[2] the item changes. The list is rebuilt before the
            // notices show and before DAILY_REWARD fires.
            DailyMissionOrderHandle(strArgs[0]);
            //  attr change, show change on scene
            ShowAttrChangeNotice(strArgs[1]);
            //  item change,show change on scene, update item
            ShowItemChangeNotice(strArgs[2]);

            Event.Dispatch(MissionEventType.DAILY_REWARD, new MissionEvent());
        }

        /// <summary>
        /// player operate her job
        /// </summary>
        private void JobOperation(List<UInt32> intArgs, List<string> strArgs)
        {
            // After the errno come the id and the start, then three flags at indexes 3 to 5; each
            // flag is true only when its value is exactly 1. No event is dispatched.
            _jobInfo.id = (Int32)intArgs[1];
            _jobInfo.start = (Int32)intArgs[2];
            _jobInfo.abortable =  (intArgs[3] == 1) ? true : false;
            _jobInfo.refreshable =  (intArgs[4] == 1) ? true : false;
            _jobInfo.complete =  (intArgs[5] == 1) ? true : false;
        }

        /// <summary>
        /// player job check
        /// </summary>
        private void JobCheck(List<UInt32> intArgs, List<string> strArgs)
        {
            // Index 1 is the id and index 2 the completion flag, which is true only for exactly 1.
            // No event follows.
            _jobAvg.id = (Int32)intArgs[1];
            _jobAvg.complete = (intArgs[2] == 1) ? true : false;
        }

        /// <summary>
        /// dailyMission order according to status
        /// </summary>
        private void DailyMissionOrderHandle(string dailyJson)
        {
            // Missions are put into buckets by status and keep server order inside each bucket:
            // other statuses first, then Proceeding, then Rewarded last. For example, [A Rewarded,
            // B Proceeding, C Success, D Proceeding] becomes [C, B, D, A].
            _dailyMission.Clear();
            // A JSON null would give a null list and fail at Count, so the string must be an
            // array, which may be empty.
            List<MissionInfo> dailyInfo = JsonConvert.DeserializeObject<List<MissionInfo>>(dailyJson);
            // This bucket holds the Rewarded missions, which are appended last.
            List<MissionInfo> arrangeUncollected = new List<MissionInfo>();
            List<MissionInfo> arrangeUnfinished = new List<MissionInfo>();
            for (int i = 0; i < dailyInfo.Count; i++)
            {
                if (dailyInfo[i].status == (int)MissionStatus.Rewarded)
                {
                    arrangeUncollected.Add(dailyInfo[i]);
                }
                else if (dailyInfo[i].status == (int)MissionStatus.Proceeding)
                {
                    arrangeUnfinished.Add(dailyInfo[i]);
                }
                else
                {
                    _dailyMission.Add(dailyInfo[i]);
                }
            }
            for (int i = 0; i < arrangeUnfinished.Count; i++)
            {
                _dailyMission.Add(arrangeUnfinished[i]);
            }
            for (int i = 0; i < arrangeUncollected.Count; i++)
            {
                _dailyMission.Add(arrangeUncollected[i]);
            }
        }


        /// <summary>
        /// show attribute change notice panel according to received Json string
        /// </summary>
        private void ShowAttrChangeNotice(string attrJson)
        {
            // A JSON null or an empty array returns early, so no empty notice panel is shown.
            List<RewardAttr> attrList = JsonConvert.DeserializeObject<List<RewardAttr>>(attrJson);
            if (attrList == null || attrList.Count <= 0)
            {
                return;
            }
            // Amounts for the same id are summed. For example, [{id 1, amount 5}, {id 1, amount
            // 3}, {id 2, amount 1}] gives {1: 8, 2: 1}. The sum is unchecked int arithmetic.
            var vAttr = new Dictionary<int, int>();
            for (int i = 0; i < attrList.Count; i++)
            {
                if (vAttr.ContainsKey(attrList[i].id))
                {
                    vAttr[attrList[i].id] += attrList[i].amount;
                }
                else
                {
                    vAttr.Add(attrList[i].id, attrList[i].amount);
                }
            }
            Common.ChangeNoticeData cnd = new ChangeNoticeData(NoticeType.AttrChange);
            // Each distinct id is set once on the notice, in dictionary enumeration order.
            foreach (int id in vAttr.Keys)
            {
                cnd.SetChangeIdAndValue(id, vAttr[id]);
            }
            //show change notice panel in scene global module
            SingletonBase<SceneGlobal>.Instance.ShowChangeNotice(cnd);
        }
        /// <summary>
        /// show Item change notice panel according to received Json string
        /// </summary>
        private void ShowItemChangeNotice(string itemJson)
        {
            List<RewardItem> itemList = JsonConvert.DeserializeObject<List<RewardItem>>(itemJson);
            if (itemList == null || itemList.Count <= 0)
            {
                return;
            }
            // This uses the same per-id summing as the attribute notice and builds an ItemChange
            // notice instead. The early return on an empty list also skips the clothes level-up
            // notice at the end.
            var vItem = new Dictionary<int, int>();
            for (int i = 0; i < itemList.Count; i++)
            {
                if (vItem.ContainsKey(itemList[i].id))
                {
                    vItem[itemList[i].id] += itemList[i].amount;
                }
                else
                {
                    vItem.Add(itemList[i].id, itemList[i].amount);
                }
            }
            Common.ChangeNoticeData cnd = new ChangeNoticeData(NoticeType.ItemChange);
            foreach (int id in vItem.Keys)
            {
                cnd.SetChangeIdAndValue(id, vItem[id]);
            }
            //show change notice panel in scene global module
            SingletonBase<SceneGlobal>.Instance.ShowChangeNotice(cnd);
            //item update
            SingletonBase<Player>.Instance.PlayerClothes.PlayLevelUpNotice();
        }

    } //PlayerMission
}
