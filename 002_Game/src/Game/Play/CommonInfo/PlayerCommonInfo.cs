/*
 * Holds the client copy of the player's profile: level, experience, rank, character, clothes,
 * relationship values, records, achievement counts and event hints. Send methods create
 * CommonInfoRpcReq ops. Replies arrive at OnClientCmdReceived, which runs one Set method per reply
 * command and then completes the op matching the reply id. Most property setters fire a
 * CommonInfoEvent, and SetCommonInfo fires SET_INFO_COMPLETE only after all its fields are
 * written. Each reply's intArgs holds the errno at index 0 and the payload from index 1.
 */
using System.Collections.Generic;
using Game.Core.Event;
using Game.Core.Scene;
using Game.Core.Common;
using Game.Core.Async;
using Game.Common;
using Game.Play;

namespace Game.Play.CommonInfo
{
    public sealed class PlayerCommonInfo
    {
        public EventDispatcher<CommonInfoEvent> Event;

        private int _charId;
        private int _clothesId;
        private int _level;
        private int _exp;
        private int _rank;
        /// <summary>
        /// Relationship value per character id, merged from relation replies.
        /// </summary>
        private Dictionary<int, int> _relationData;
        private bool _firstTime;
        private int _levelRecord;
        private int _rankRecord;
        private long _moneyRecord;
        private int _achievementPoint;
        private int _finaleCount;
        private int _unlockCG;
        private int _championTimes;
        private int _victoryTimes;
        private int _srEquipCount;
        /// <summary>
        /// Latest hint value per hint type; _eventHintNotice flags types whose value is new or has
        /// changed.
        /// </summary>
        private Dictionary<int, int> _eventHint;
        private Dictionary<int, bool> _eventHintNotice;
        private bool _tutorialFinish;

        /// <summary>
        /// Set once relation data has arrived; SendRelationDataReq then completes without a server
        /// call.
        /// </summary>
        private bool _rsReceived;
        private bool _revertPermit;

        public PlayerCommonInfo()
        {
            Event = new EventDispatcher<CommonInfoEvent>();

            _charId = 0;
            _clothesId = 0;
            _level = 0;
            _exp = 0;
            _rank = 0;
            _levelRecord = 0;
            _rankRecord = 0;
            _relationData = new Dictionary<int, int>();
            _eventHint = new Dictionary<int, int>();
            _eventHintNotice = new Dictionary<int, bool>();
            _tutorialFinish = false;
        }

        public int CharId
        {
            get { return _charId; }
            private set
            {
                _charId = value;
                Event.Dispatch(CommonInfoEvent.CHAR_ON_CHANGE, new CommonInfoEvent());
            }
        }

        public int ClothesId
        {
            get { return _clothesId; }
            private set
            {
                _clothesId = value;
                Event.Dispatch(CommonInfoEvent.CLOTHES_ON_CHANGE, new CommonInfoEvent());
            }
        }

        public int Level
        {
            get { return _level; }
            // A first assignment from 0 raises no LEVEL_UP, a higher value does, and
            // LEVEL_ON_CHANGE fires every time; e.g. 0 to 5 fires only the change event, 5 to 6
            // fires both, 6 to 4 fires only the change event.
            private set
            {
                if (_level == 0)
                {
                    _level = value;
                }
                else if (_level < value)
                {
                    _level = value;
                    Event.Dispatch(CommonInfoEvent.LEVEL_UP, new CommonInfoEvent());
                }
                else
                {
                    _level = value;
                }
                Event.Dispatch(CommonInfoEvent.LEVEL_ON_CHANGE, new CommonInfoEvent());
            }
        }

        public int Exp
        {
            get { return _exp; }
            private set
            {
                _exp = value;
                Event.Dispatch(CommonInfoEvent.EXP_ON_CHANGE, new CommonInfoEvent());
            }
        }

        public int Rank
        {
            get
            {
                return _rank;
            }
            // RANK_UP fires only when the previous rank is non-zero and the new one is strictly
            // higher; e.g. 2 to 3 fires it, while 0 to 3 and 3 to 3 do not.
            private set
            {
                // Check whether Rank up
                if (_rank == 0 || _rank >= value)
                {
                    _rank = value;
                }
                else
                {
                    _rank = value;
                    Event.Dispatch(CommonInfoEvent.RANK_UP, new CommonInfoEvent());
                }
            }
        }

        public int Relationship
        {
            // Relationship with the current character, or 0 if none is recorded.
            get { return GetRelationship(_charId); }
        }

        public int RelationshipSum
        {
            get
            {
                // Total over all characters; 0 when no relation data has arrived.
                int sum = 0;
                foreach (int val in _relationData.Values)
                {
                    sum += val;
                }
                return sum;
            }
        }

        public bool FirsTime
        {
            get { return _firstTime; }
            // This public setter also fires FIRST_TIME_CHANGE.
            set
            {
                _firstTime = value;
                Event.Dispatch(CommonInfoEvent.FIRST_TIME_CHANGE, new CommonInfoEvent());
            }
        }

        public bool TutorialFinish
        {
            get { return _tutorialFinish; }
            // Fires no event, unlike most setters here.
            set
            {
                _tutorialFinish = value;
            }
        }

        public int LevelRecord
        {
            get { return _levelRecord; }
            private set { _levelRecord = value; }
        }

        public int RankRecord
        {
            get { return _rankRecord; }
            private set { _rankRecord = value; }
        }

        public long MoneyRecord
        {
            get { return _moneyRecord; }
            private set { _moneyRecord = value; }
        }

        public int AchievementPoint
        {
            get { return _achievementPoint; }
        }

        public int FinaleCount
        {
            get { return _finaleCount; }
        }

        public int UnlockCG
        {
            get { return _unlockCG; }
        }

        public int ChampionTimes
        {
            get { return _championTimes; }
        }

        public int VictoryTimes
        {
            get { return _victoryTimes; }
        }

        public int SrEquipCount
        {
            get { return _srEquipCount; }
        }

        public bool RevertPermit
        {
            get { return _revertPermit; }
        }

        public int GetRelationship(int charId)
        {
            if (_relationData.ContainsKey(charId))
            {
                return _relationData[charId];
            }
            else
            {
                return 0;
            }
        }

        public int GetEventHint(int type)
        {
            if (_eventHint.ContainsKey(type))
            {
                return _eventHint[type];
            }
            else
            {
                return 0;
            }
        }

        public bool GetEventHintNotice(int type)
        {
            if (_eventHintNotice.ContainsKey(type))
            {
                return _eventHintNotice[type];
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Overwrites or adds the flag; SetEventHint raises flags to true, and callers can clear
        /// them here.
        /// </summary>
        public void SetEventHintNotice(int type, bool notice)
        {
            if (_eventHintNotice.ContainsKey(type))
            {
                _eventHintNotice[type] = notice;
            }
            else
            {
                _eventHintNotice.Add(type, notice);
            }
        }

        public bool HasCharacter()
        {
            // True only when the first-time flag is off and a non-zero character id is set.
            if (!_firstTime && _charId != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void OnDestroy()
        {

        }

        /// <summary>
        /// Layout: [1] level, [2] exp, [3] rank, [4] character, [5] clothes, [6] first-time flag,
        /// [7] tutorial flag, where 1 means true. Each property setter fires its own event before
        /// SET_INFO_COMPLETE.
        /// </summary>
        private void SetCommonInfo(List<uint> intArgs)
        {
            Level = (int)intArgs[1];
            Exp = (int)intArgs[2];
            Rank = (int)intArgs[3];
            CharId = (int)intArgs[4];
            ClothesId = (int)intArgs[5];
            int isFirstTime = (int)intArgs[6];
            FirsTime = isFirstTime == 1 ? true : false;
            int tutorialFinish = (int)intArgs[7];
            // Written to the field directly, so the tutorial flag raises no event.
            _tutorialFinish = tutorialFinish == 1 ? true : false;
            Event.Dispatch(CommonInfoEvent.SET_INFO_COMPLETE, new CommonInfoEvent());
        }

        private void SetNewCharacter(List<uint> intArgs)
        {
            CharId = (int)intArgs[1];
            ClothesId = (int)intArgs[2];
            // The first-time flag at [3] is read only when more than four values arrived;
            // otherwise FirsTime keeps its value.
            if (intArgs.Count > 4)
            {
                int isFirstTime = (int)intArgs[3];
                FirsTime = isFirstTime == 1 ? true : false;
            }
            Event.Dispatch(CommonInfoEvent.SET_CHAR_ID_COMPLETE, new CommonInfoEvent());
        }

        private void SetRecordData(List<uint> intArgs)
        {
            // The unsigned money value widens to long.
            MoneyRecord = intArgs[1];
            LevelRecord = (int)intArgs[2];
            RankRecord = (int)intArgs[3];

            // Everything after [3] is passed on as temporary basic attributes; e.g.
            // [0,1000,12,3,7,9] passes [7,9].
            List<uint> attrArgs = new List<uint>();
            for (int i = 4; i < intArgs.Count; i++)
            {
                attrArgs.Add(intArgs[i]);
            }
            SingletonBase<Player>.Instance.PlayerAttrs.SetTempBasicAttrs(attrArgs);
        }

        private void SetRelationData(List<uint> intArgs)
        {
            // Reads key/value pairs from [1] on and merges them, keeping characters not mentioned;
            // e.g. [0,2,50,5,10] sets character 2 to 50 and character 5 to 10.
            for (int i = 1; i < intArgs.Count; i += 2)
            {
                int key = (int)intArgs[i];
                int value = (int)intArgs[i + 1];
                if (_relationData.ContainsKey(key))
                {
                    _relationData[key] = value;
                }
                else
                {
                    _relationData.Add(key, value);
                }
            }
            _rsReceived = true;
            Event.Dispatch(CommonInfoEvent.RELATIONSHIP_ON_CHANGE, new CommonInfoEvent());
        }

        private void RevertToLastWeek(List<uint> intArgs)
        {
            // A zero result leaves the scene as is; any other value switches to the home scene.
            uint success = intArgs[1];
            if(success == 0)
            {
                return;
            }
            SingletonBase<SceneManager>.Instance.SwitchScene("home", true);
        }

        /// <summary>
        /// Stores six counters from [1] to [6] without raising events.
        /// </summary>
        private void SetAchievementInfo(List<uint> intArgs)
        {
            _achievementPoint = (int)intArgs[1];
            _finaleCount = (int)intArgs[2];
            _unlockCG = (int)intArgs[3];
            _championTimes = (int)intArgs[4];
            _victoryTimes = (int)intArgs[5];
            _srEquipCount = (int)intArgs[6];
        }

        private void SetEventHint(List<uint> intArgs)
        {
            // [1] equal to 1 permits revert, and any other value denies it.
            _revertPermit = intArgs[1] == 1 ? true : false;
            // Reads pairs from [2] on and flags a type when it is new or its value changed,
            // leaving the flag as is when the value repeats; e.g. stored {1:3} and reply
            // [0,0,1,4,2,1] updates 1 to 4 and adds 2, flagging both.
            for (int i = 2; i < intArgs.Count; i += 2)
            {
                int key = (int)intArgs[i];
                int value = (int)intArgs[i + 1];
                if (_eventHint.ContainsKey(key))
                {
                    if(_eventHint[key] != value)
                    {
                        SetEventHintNotice(key, true);
                    }
                    _eventHint[key] = value;
                }
                else
                {
                    _eventHint.Add(key, value);
                    SetEventHintNotice(key, true);
                }
            }
        }

        public CommonInfoRpcReq SendCommonInfoReq()
        {
            // Each Send method creates a managed op with timeout 7f and executes it only when
            // creation left no error; the op is returned in both cases.
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CommonInfoRpcReq>(7f);
            if (op.Error == null)
            {
                op.Execute(CommonInfoRpcCmd.CommonInfoReq, null, null);
            }
            return op;
        }

        public CommonInfoRpcReq SendSetNewCharacterReq(int charID)
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CommonInfoRpcReq>(7f);
            if (op.Error == null)
            {
                List<uint> intArgs = new List<uint>();
                intArgs.Add((uint)charID);
                op.Execute(CommonInfoRpcCmd.SetNewCharacterReq, intArgs, null);
            }
            return op;
        }

        public CommonInfoRpcReq SendRecordDataReq()
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CommonInfoRpcReq>(7f);
            if (op.Error == null)
            {
                op.Execute(CommonInfoRpcCmd.RecordDataReq, null, null);
            }
            return op;
        }

        public CommonInfoRpcReq SendRelationDataReq()
        {
            // With relation data cached, a new op is completed at once with no error.
            if (_rsReceived)
            {
                var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CommonInfoRpcReq>(7f);
                op.Done(null);
                return op;
            }
            var op2 = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CommonInfoRpcReq>(7f);
            if (op2.Error == null)
            {
                op2.Execute(CommonInfoRpcCmd.RelationDataReq, null, null);
            }
            return op2;
        }

        public CommonInfoRpcReq SendRevertReq(bool revert, bool useItem)
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CommonInfoRpcReq>(7f);
            // Sends two flags, revert then useItem, each as 1 or 0.
            List<uint> intArgs = new List<uint>();
            if (revert)
            {
                intArgs.Add(1);
            }
            else
            {
                intArgs.Add(0);
            }
            if(useItem)
            {
                intArgs.Add(1);
            }
            else
            {
                intArgs.Add(0);
            }
            if (op.Error == null)
            {
                op.Execute(CommonInfoRpcCmd.RevertToLastWeekReq, intArgs, null);
            }
            return op;
        }

        public CommonInfoRpcReq SendAchievementInfoReq()
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CommonInfoRpcReq>(7f);
            if (op.Error == null)
            {
                op.Execute(CommonInfoRpcCmd.AchievementInfoReq, null, null);
            }
            return op;
        }

        public CommonInfoRpcReq SendEventHintReq()
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CommonInfoRpcReq>(7f);
            if (op.Error == null)
            {
                op.Execute(CommonInfoRpcCmd.EventHintReq, null, null);
            }
            return op;
        }

        public void OnClientCmdReceived(CommonInfoRpcCmd cmd, ulong id, List<uint> intArgs, List<string> strArgs)
        {
            CommonInfoRpcErrno errno = (CommonInfoRpcErrno)(int)intArgs[0];

            // On error, the revert errors show the errno in an error message, while cooldown and
            // other errors are only logged; no state changes for any error.
            if (errno != CommonInfoRpcErrno.Success)
            {
                TitanUtil.Log.Error("get error({0})", errno);
                switch (errno)
                {
                    case CommonInfoRpcErrno.CooldownNotOver:
                        break;
                    case CommonInfoRpcErrno.RevertDayError:
                    case CommonInfoRpcErrno.RevertPhaseError:
                    case CommonInfoRpcErrno.RevertItemError:
                    case CommonInfoRpcErrno.RevertGemError:
                    case CommonInfoRpcErrno.RevertOtherError:
                        SingletonBase<SceneGlobal>.Instance.ShowErrorMsg(SysMsgID.NormalErrorDetail, null, (int)errno);
                        break;
                    default:
                        break;
				}
			}
			else
			{
				// Each reply command maps to one Set method that reads its own intArgs layout.
				switch (cmd)
				{
					case CommonInfoRpcCmd.CommonInfoReply:
						SetCommonInfo (intArgs);
						break;
					case CommonInfoRpcCmd.SetNewCharacterReply:
						SetNewCharacter (intArgs);
						break;
					case CommonInfoRpcCmd.RecordDataReply:
						SetRecordData (intArgs);
						break;
					case CommonInfoRpcCmd.RelationDataReply:
						SetRelationData (intArgs);
						break;
					case CommonInfoRpcCmd.RevertToLastWeekReply:
						RevertToLastWeek (intArgs);
						break;
					case CommonInfoRpcCmd.AchievementInfoReply:
						SetAchievementInfo (intArgs);
						break;
					case CommonInfoRpcCmd.EventHintReply:
						SetEventHint (intArgs);
						break;
					default:
						break;
				}
			}

			// Completes the request op for this reply id, with a null exception on success; a
			// reply without a matching op only updates state.
			if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
			{
				var op = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<CommonInfoRpcReq>(id);
				op.Done (CommonInfoRpcReq.ToCommonInfoException (errno));
            }
        }
    }
}
