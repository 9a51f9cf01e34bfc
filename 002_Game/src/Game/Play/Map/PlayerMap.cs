/*
 * Tracks which night map the player has entered for the current day, the lock status of each map
 * entry, and flags for three particular destinations. Requests are sent as managed async ops with
 * a 7-second timeout. Replies come into OnClientCmdReceived. On success it routes each command to
 * a handler that rewrites _dayEntryStatus, the flags or _entryInfo; on failure it raises
 * GET_RPC_ERROR and, for some errors, SET_IS_DONE. Any reply whose id matches a pending op then
 * completes it with an exception built from the errno and an optional parameter. Entry info is
 * fetched from the server once; after that, SendGetEntryInfoReq completes at once.
 */
using System;
using System.Collections.Generic;
using SolbeNix;
using TitanUtil;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Event;
using Newtonsoft.Json.Linq;

namespace Game.Play.Map
{
    /// <summary>
    /// mpp : Map PlayerMap based on RPC
    /// </summary>
    public sealed class PlayerMap
    {
        // night map -----------------------------------------------
        private DayEntryStatus _dayEntryStatus;
        /// <summary>
        /// Filled by SetEntryInfo and updated by ModifyLockStatus; IsMapEntryUnlock returns false
        /// for keys that are not present.
        /// </summary>
        private Dictionary<int, LockStatus> _entryInfo; //key: mapId value: LockStatus
        public Dictionary<int, LockStatus> EntryInfo {
            get { return _entryInfo; }
        }
        private bool _isLogin;
        private bool _isEnteredShop;
        private bool _isEnteredHospital;
        private bool _isEnteredStable;
        /// <summary>
        /// Becomes true once an entry info reply has been stored; nothing in this class sets it
        /// back to false.
        /// </summary>
        private bool _recievedUnlockedData;
        // ----------------------------------------------------------

        public PlayerMap()
        {
            Event = new EventDispatcher<MapEvent>();
            _dayEntryStatus = new DayEntryStatus();
            _entryInfo = new Dictionary<int, LockStatus>();
            // Starts true; only the IsLogin setter changes it in this class.
            _isLogin = true;
            _isEnteredShop = false;
            _isEnteredHospital = false;
            _isEnteredStable = false;
            _recievedUnlockedData = false; 
        }

        /// <summary>
        /// map event: such as entry success, entry error, lock status change ... 
        /// </summary>
        public EventDispatcher<MapEvent> Event { get; private set; } //固定事件监听器Event


        // for player module internal property use only.
        /// <summary>
        /// entering night map
        /// </summary>
        public bool IsEntered
        {
            // A map id of 0 means no map has been entered; ScheduleVerified sets this state.
            get { return _dayEntryStatus.map != 0; }
        }
        
        public bool IsLogin
        {
            get { return _isLogin; }
            set { _isLogin = value; }
        }

        public bool IsEnteredShop
        {
            get { return _isEnteredShop; }
            set { _isEnteredShop = value; }
        }

        public bool IsEnteredHospital
        {
            get { return _isEnteredHospital; }
            set { _isEnteredHospital = value; }
        }

        public bool IsEnteredStable
        {
            get { return _isEnteredStable; }
            set { _isEnteredStable = value; }
        }
        /// <summary>
        /// return registered mapId; return 0 if not registered map in that day
        /// </summary>
        public int GetMapId(int day)
        { 
            // Asking about any day other than the stored one logs an error and returns 0, the same
            // value as having no map that day.
            if(_dayEntryStatus.day != day){
                Log.Error("wrong day");
                return 0; 
            }
            return _dayEntryStatus.map;
        }

        public bool IsMapEntryUnlock(int mapID) {
            // Missing keys count as not unlocked, so an entry the server never listed returns
            // false.
            return _entryInfo.ContainsKey(mapID) && _entryInfo[mapID] == LockStatus.Unlocked;
        }

        /// <summary>
        /// send login verify request : fire and forget
        /// </summary>
        public MapRpcReq SendLoginVerifyReq()
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<MapRpcReq>(7f);
            if (op.Error == null)
            {
                // This op is executed with only the command and an int list, which here is null.
                op.Execute(MapRpcCmd.LogInVerifyReq, null);
            }
            return op;
        }

        /// <summary>
        /// send schedule verify request : fire and forget
        /// </summary>
        public MapRpcReq SendScheduleVerifyReq()
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<MapRpcReq>(7f);
            if (op.Error == null)
            {
                op.Execute(MapRpcCmd.ScheduleVerifyReq, null);
            }
            return op;
        }
/*
 * player select day entry map
 */
        /// <summary>
        /// send verify request : fire and forget
        /// </summary>
        public MapRpcReq SendMapIdSelectedReq(int mapId)
        {
            // The selected map id is sent as the single int argument.
            var _list = new List<UInt32>();
            _list.Add((UInt32)mapId);
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<MapRpcReq>(7f);
            if (op.Error == null)
            {
                op.Execute(MapRpcCmd.MapIdSelectedReq, _list);
            }
            return op;
        }

        /// <summary>
        /// player entry verify request
        /// </summary>
        public MapRpcReq SendEntryVerifyReq()
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<MapRpcReq>(7f);
            if (op.Error == null)
            {
                op.Execute(MapRpcCmd.EntryVerifyReq, null);
            }
            return op;
        }

        /// <summary>
        /// player entry info request
        /// </summary>
        public MapRpcReq SendGetEntryInfoReq()
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<MapRpcReq>(7f);
            // After the first successful entry info reply, the op is completed at once with no
            // error and nothing is sent, so callers read the stored EntryInfo.
            if (!_recievedUnlockedData)
            {
                if (op.Error == null)
                {
                    op.Execute(MapRpcCmd.GetEntryInfoReq, null);
                }
            }
            else
            {
                op.Done(null);
            }
            return op;
        }


        /// <summary>
        /// client rpc cmd receive callback
        /// </summary>
        public void OnClientCmdReceived(MapRpcCmd cmd, ulong id, List<UInt32> intArgs, string strArgs)
        {
            // intArgs[0] is the errno. subErrorPara stays 0 unless an error below supplies a
            // parameter at index 1.
            MapRpcErrno errno = (MapRpcErrno)intArgs[0];

            // variables
            int subErrorPara = 0;

            if (errno == MapRpcErrno.Success)
            {
                switch (cmd)
                {
                    case MapRpcCmd.LogInVerifyRply:
                        LoginVerified(intArgs);
                        break;
                    case MapRpcCmd.ScheduleVerifyRply:
                        ScheduleVerified();
                        break;
                    case MapRpcCmd.MapIdSelectedRply:
                        MapIDSelected(intArgs);
                        break;
                    case MapRpcCmd.EntryVerifyRply:
                        EntryVerified(intArgs);
                        break;
                    case MapRpcCmd.GetEntryInfoRply:
                        SetEntryInfo(strArgs);
                        break;
                    case MapRpcCmd.ModifyLockStatusRply:
                        ModifyLockStatus(intArgs);
                        break;
                    default:
                        // Unknown commands are logged, yet their op is still completed below.
                        Log.Error("Unexpected Command -- {0}", cmd);
                        break;
                }
            }
            else
            {
                // Every failed reply raises GET_RPC_ERROR with the errno, whatever command it
                // answers.
                Event.Dispatch(MapEventType.GET_RPC_ERROR, new MapEvent((int)errno));

                switch (errno)
                {
                    // Progress and schedule errors pass index 1 on to the exception and also raise
                    // SET_IS_DONE.
                    case MapRpcErrno.ProgressError:
                        {
                            subErrorPara = (int)intArgs[1];
                            Event.Dispatch(MapEventType.SET_IS_DONE, new MapEvent());
                            break;
                        }
                    case MapRpcErrno.ScheduleError:
                        {
                            subErrorPara = (int)intArgs[1];
                            Event.Dispatch(MapEventType.SET_IS_DONE, new MapEvent());
                            break;
                        }
                    // A reentrance error carries no parameter, so subErrorPara stays 0.
                    case MapRpcErrno.ReentranceError:
                        break;
                    // Entry-exist and lock-status errors pass index 1 on to the exception but
                    // raise no extra event.
                    case MapRpcErrno.EntryExistError:                 
                        {
                            subErrorPara = (int)intArgs[1];
                            break;
                        }
                    case MapRpcErrno.LockStatusError:
                        {
                            subErrorPara = (int)intArgs[1];
                            break;
                        }
                    default:
                        break;
                }
                
            }

            // any request is done, no mater success or not

            if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
            {
                var op = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<MapRpcReq>(id);
                //if errno succeeded, MapException is null
                //else set up mapException;
                op.Done( MapRpcReq.ToMapException(errno,subErrorPara) );

            }
        }


        private void LoginVerified(List<UInt32> intArgs){
            // A nonzero value at index 1 sends the same list to MapIDSelected, which reads index 1
            // as the day and index 2 as the map id. For example, [0, 5, 21] stores day 5 with map
            // 21 and sets the shop flag. A 0 at index 1 resets the day through ScheduleVerified.
            int returnStatus = (int)intArgs[1];
            if( returnStatus != 0 ){
                 MapIDSelected(intArgs);
            }else{
                 ScheduleVerified();
            }
        }

        private void ScheduleVerified(){
            // The day comes from the player's schedule; map 0 and cleared flags mean nothing has
            // been entered yet that day.
            _dayEntryStatus.day = SingletonBase<Player>.Instance.PlayerSchedule.Day;
            _dayEntryStatus.map = 0;
            _isEnteredShop = false;
            _isEnteredHospital = false;
            _isEnteredStable = false;
        }
 
       
        private void MapIDSelected(List<UInt32> intArgs){
            int reqDay = (int)intArgs[1];
            int mapId = (int)intArgs[2];
            _dayEntryStatus.day = reqDay;
            _dayEntryStatus.map = mapId;
            // Each flag is true only for its own map id (21, 16 or 11), so choosing any other map
            // clears all three.
            _isEnteredShop = (mapId == 21) ? true : false; 
            _isEnteredHospital = (mapId == 16) ? true : false; 
            _isEnteredStable = (mapId == 11) ? true : false;
        }

        private void EntryVerified(List<UInt32> intArgs){
            // Unlike MapIDSelected, the day is taken from the local schedule and only the map id
            // comes from the reply, at index 1. ENTRY_VERIFIED is raised after the state is
            // stored.
            int day = SingletonBase<Player>.Instance.PlayerSchedule.Day;
            int mapId = (int)intArgs[1];
            _dayEntryStatus.day = day;
            _dayEntryStatus.map = mapId;

            _isEnteredShop = (mapId == 21) ? true : false; 
            _isEnteredHospital = (mapId == 16) ? true : false; 
            _isEnteredStable = (mapId == 11) ? true : false;

            Event.Dispatch(MapEventType.ENTRY_VERIFIED, new MapEvent());
        }

        private void SetEntryInfo(string entryInfo)
        {
            // The reply is a JSON object whose property names are entry ids and whose values are
            // integer lock statuses. The dictionary is cleared first, so entries absent from the
            // reply are dropped.
            var entryInfoJson = JObject.Parse(entryInfo);
            _entryInfo.Clear();

            if (entryInfoJson != null)
            {
                foreach (var item in entryInfoJson)
                {
                    // Convert.ToInt32 throws a FormatException on a property name that is not a
                    // number.
                    int key = Convert.ToInt32(item.Key);
                    LockStatus lockStatus = (LockStatus)(int)item.Value;
                  
                    // If a key repeats, the first value wins.
                    if (!_entryInfo.ContainsKey(key))
                    {
                        _entryInfo.Add(key, lockStatus); 
                    }
                }
            }

            // Setting this makes later SendGetEntryInfoReq calls return without contacting the
            // server.
            _recievedUnlockedData = true;

        }

        private void ModifyLockStatus(List<UInt32> entryInfo)
        {
            // Index 1 is the entry id; an id of 0 stops here without raising LOCK_STATUS_CHANGED.
            int key = (int)entryInfo[1];
            if (key == 0)
            {
                return;
            }

            // Index 2 is the new status. Only Locked and Unlocked are applied, and only to ids
            // already in the dictionary, so a new id is never added here.
            LockStatus lockStatus = (LockStatus)(int)entryInfo[2];

            if (lockStatus == LockStatus.Locked ||
                lockStatus == LockStatus.Unlocked)
            {
                if (_entryInfo.ContainsKey(key))
                {
                    _entryInfo[key] = lockStatus;
                }
            }

            else
            {
                Log.Error("Unknown status type {0}", lockStatus);
            }

            // Raised for every nonzero id, including unknown statuses and ids not in the
            // dictionary.
            Event.Dispatch(MapEventType.LOCK_STATUS_CHANGED, new MapEvent());
        }
    }
}
