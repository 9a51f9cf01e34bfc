/*
 * Keeps the player's friend, invite and assist lists and runs the friend RPCs. Each Send method
 * goes through SendServerReq, which creates a managed async op and sends the command with its id.
 * Answers arrive at OnClientCmdReceived, which decodes string arguments as UTF-8 and applies a
 * successful reply to local state through one private handler per command. It then completes the
 * matching op if one is still managed. UI code follows changes through Event and reads the
 * dictionaries and ordered id lists exposed here; some handled commands, such as HasInvite and
 * LoginAcc, have no matching Send method.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using TitanConsole;
using SolbeNix;
using Game.Common;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Scene;
using Game.Friend;

namespace Game.Play.Friend
{
    public sealed class PlayerFriend
    {
        /// <summary>
        /// Listeners are told apart by type number: 1 friend list, 2 invite list, 3 search, 4
        /// invite sent, 5 remove, 6 accept, 7 reject, 8 invite notice, 9 assist list, 10 set
        /// assist, 11 HasInviteFl changed.
        /// </summary>
        public EventDispatcher<FriendEvent> Event;

        //顯示訊息
        public bool _showRemoveMsg = false;
        public bool _showErrorMsg = false;

        //好友總數
        private int _totalFriends = 0;

        //好友列表
        private Dictionary<string, FriendStruct> _friendList = new Dictionary<string, FriendStruct>();     //[acc]
        /// <summary>
        /// Each dictionary is keyed by the entry's acc value, and its matching Ids list holds the
        /// same keys in display order. The handlers update both together when they remove entries
        /// or rebuild.
        /// </summary>
        private Dictionary<string, FriendStruct> _inviteList = new Dictionary<string, FriendStruct>();     //[acc]
        private List<string> _friendListIds = new List<string>();       //[for order by]
        private List<string> _inviteListIds = new List<string>();       //[for order by]

        //助力列表
        private Dictionary<string, AssistStruct> _assistList = new Dictionary<string, AssistStruct>();     //[acc]
        /// <summary>
        /// Ordered by friendship_point, highest first, each time an assist list reply is applied.
        /// </summary>
        private List<string> _assistListIds = new List<string>();       //[for order by]
        /// <summary>
        /// Set by callers through NowAssist or by LoginSetAssistData. Null means no assist, which
        /// the getters below report as 0.
        /// </summary>
        private AssistStruct _nowAssist;
        private bool _hasInviteFl = false;

        //是否在外出畫面中提供進入好友頁面
        private bool _enablePanelHelp = false;

        //是否正詢問領取助力獎勵
        private bool _askGetAssistReward = false;

        public PlayerFriend()
        {
            Event = new EventDispatcher<FriendEvent>();

            _totalFriends = 0;
            _showRemoveMsg = false;
            _showErrorMsg = false;
            _askGetAssistReward = false;
            _enablePanelHelp = false;
        }

        public int TotalFriends
        {
            get { return _totalFriends; }
        }

        /// <summary>
        /// These getters hand out the live collections, so a caller that changes them changes this
        /// object's state.
        /// </summary>
        public Dictionary<string, FriendStruct> FriendList
        {
            get { return _friendList; }
        }

        public Dictionary<string, FriendStruct> InviteList
        {
            get { return _inviteList; }
        }

        public List<string> FriendListIds
        {
            get { return _friendListIds; }
        }

        public List<string> InviteListIds
        {
            get { return _inviteListIds; }
        }

        public Dictionary<string, AssistStruct> AssistList
        {
            get { return _assistList; }
        }

        public List<string> AssistListIds
        {
            get { return _assistListIds; }
        }

        public AssistStruct NowAssist
        {
            get { return _nowAssist; }
            set { _nowAssist = value; }
        }

        /// <summary>
        /// Every set, even to the same value, raises event 11 with an empty FriendEvent.
        /// </summary>
        public bool HasInviteFl
        {
            get { return _hasInviteFl; }
            set 
            {
                _hasInviteFl = value;
                Event.Dispatch(11, new FriendEvent());
            }
        }

        public bool EnablePanelHelp
        {
            get { return _enablePanelHelp; }
            set { _enablePanelHelp = value; }
        }

        public int GetAssistChar()
        {
            if (_nowAssist == null)
                return 0;
            else
                return _nowAssist.character;
        }

        public int GetAssistClothes()
        {
            if (_nowAssist == null)
                return 0;
            else
                return _nowAssist.clothes;
        }

        public FriendRpcReq SendGetFriendListReq()
        {
            var req = SendServerReq(FriendRpcCmd.FriendListReq, null, null);
        
            return req;
        }

        public FriendRpcReq SendRemoveFriendReq(string acc)
        {
            var args = new List<string>();
            args.Add(acc);

            var req = SendServerReq(FriendRpcCmd.RemoveReq, null, args);

            return req;
        }

        public FriendRpcReq SendGetInviteListReq()
        {
            var req = SendServerReq(FriendRpcCmd.InviteListReq, null, null);

            return req;
        }

        public FriendRpcReq SendInviteAcceptReq(string acc)
        {
            var args = new List<string>();
            args.Add(acc);

            var req = SendServerReq(FriendRpcCmd.AcceptReq, null, args);

            return req;
        }

        public FriendRpcReq SendInviteRejectReq(string acc)
        {
            var args = new List<string>();
            args.Add(acc);

            var req = SendServerReq(FriendRpcCmd.RejectReq, null, args);

            return req;
        }

        public FriendRpcReq SendSearchReq(string acc)
        {
            var args = new List<string>();
            args.Add(acc);

            var req = SendServerReq(FriendRpcCmd.SearchReq, null, args);

            return req;
        }

        /// <summary>
        /// Completes the op at once with no error after sending, so the caller does not wait on the
        /// server. The InviteReply outcome arrives only as event 4.
        /// </summary>
        public FriendRpcReq SendInivteReq(string id)
        {
            var args = new List<string>();
            args.Add(id);

            var req = SendServerReq(FriendRpcCmd.InviteReq, null, args);
            if (req.Error == null)
            {
                req.Done(null);
            }

            return req;
        }

        public FriendRpcReq SendGetAssistListReq()
        {
            var req = SendServerReq(FriendRpcCmd.AssistListReq, null, null);

            return req;
        }

        public FriendRpcReq SendSetAssistReq(string id)
        {
            var args = new List<string>();
            args.Add(id);

            var req = SendServerReq(FriendRpcCmd.SetAssistReq, null, args);

            return req;
        }

        public FriendRpcReq SendLoginGetAssistReq()
        {
            var req = SendServerReq(FriendRpcCmd.LoginSetAssistReq, null, null);

            return req;
        }

        /// <summary>
        /// Completes the op immediately after sending, as SendInivteReq does.
        /// </summary>
        public FriendRpcReq SendDisableInviteNotiveReq()
        {
            var req = SendServerReq(FriendRpcCmd.DisableInviteNotice, null, null);
            if (req.Error == null)
            {
                req.Done(null);
            }

            return req;
        }

        /// <summary>
        /// The flag is set before sending and nothing in this class clears it, so only the first
        /// call sends and every later call returns null.
        /// </summary>
        public FriendRpcReq SendGetAssistReward()
        {
            if (_askGetAssistReward == true)
                return null;

            _askGetAssistReward = true;
            var req = SendServerReq(FriendRpcCmd.LoginGetAssistRewardReq, null, null);

            return req;
        }

        /// <summary>
        /// Executes only when the newly created op reports no error. The op is returned either way
        /// so the caller can check Error or wait on it, and null lists are passed unchanged to
        /// OnExecute.
        /// </summary>
        public FriendRpcReq SendServerReq(FriendRpcCmd cmd, List<uint> intArgs, List<string> strArgs)
        {
            var req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<FriendRpcReq>(7f);

            if (req.Error == null)
            {
                req.Execute(cmd, intArgs, strArgs);
            }

            return req;
        }

        public void OnClientCmdReceived(FriendRpcCmd cmd, ulong id, List<uint> intArgs, List<byte[]> strargs)
        {
            // intArgs[0] is the RPC-level result. The handlers below read a second,
            // command-specific FriendErrno from intArgs[1].
            FriendRpcErrno errno = (FriendRpcErrno)intArgs[0];

            // 對 RPC string 做解碼
            List<string> strArgs = new List<string>();
            // strargs must not be null; every entry is decoded even when the handler uses no
            // strings.
            for (int i = 0; i < strargs.Count; i++)
            {
                strArgs.Add(Encoding.UTF8.GetString(strargs[i]));
            }
            
            // On an RPC-level error no handler runs and local lists stay as they were, but the op
            // is still completed below with the mapped exception.
            if (errno == FriendRpcErrno.Success)
            {
                switch (cmd)
                {
                    case FriendRpcCmd.RemoveRply:
                        RemoveReply(intArgs, strArgs);
                        break;

                    case FriendRpcCmd.AcceptRply:
                        AcceptReply(intArgs, strArgs);
                        break;

                    case FriendRpcCmd.RejectRply:
                        RejectReply(intArgs, strArgs);
                        break;

                    case FriendRpcCmd.FriendListRply:
                    case FriendRpcCmd.InviteListRply:
                        FriendListReply(cmd, intArgs, strArgs);
                        break;

                    case FriendRpcCmd.SearchRply:
                        SearchReply(intArgs, strArgs);
                        break;

                    case FriendRpcCmd.InviteRply:
                        InviteReply(intArgs, strArgs);
                        break;

                    case FriendRpcCmd.LoginAcc:
                        SetInfo(intArgs, strArgs);
                        break;

                    case FriendRpcCmd.HasInvite:
                        HasInvite(intArgs, strArgs);
                        break;

                    case FriendRpcCmd.AssistListRply:
                        AssistListReply(intArgs, strArgs);
                        break;

                    case FriendRpcCmd.SetAssistRply:
                        SetAssistReply(intArgs, strArgs);
                        break;

                    case FriendRpcCmd.LoginSetAssistRply:
                        LoginSetAssistData(intArgs, strArgs);
                        break;

                    case FriendRpcCmd.SetInviteNotice:
                        HasInvite(intArgs, strArgs);
                        break;

                    case FriendRpcCmd.LoginGetAssistRewardRply:
                        ShowGetAssistRewardMsg(intArgs, strArgs);
                        break;

                    default:
                        break;
                } //switch
            }

            // notify async op

            if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
            {
                // Completion comes after the handler, so by the time a caller sees the op done,
                // the lists and events for that reply are already updated.
                var req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<FriendRpcReq>(id);

                req.Done(FriendRpcReq.ToFriendException(errno));
            }
        }

        //移除好友應答
        private void RemoveReply(List<uint> intArgs, List<string> strArgs)
        {
            // The account is read only on success, so a failure event carries a null id.
            FriendErrno errno = (FriendErrno)intArgs[1];

            string acc = null;
            if (errno == FriendErrno.Success)
            {
                acc = strArgs[0];
                _friendList.Remove(acc);
                _friendListIds.Remove(acc);
            }

            Event.Dispatch(5, new FriendEvent(errno, acc));
        }

        //接受邀請應答
        private void AcceptReply(List<uint> intArgs, List<string> strArgs)
        {
            // Success removes the invite and raises the count but adds nothing to _friendList,
            // which stays as it was until a FriendListRply rebuilds it.
            FriendErrno errno = (FriendErrno)intArgs[1];

            string acc = null;
            if (errno == FriendErrno.Success)
            {
                acc = strArgs[0];
                _inviteList.Remove(acc);
                _inviteListIds.Remove(acc);
                _totalFriends++;
            }

            Event.Dispatch(6, new FriendEvent(errno, acc));
        }

        //拒絕邀請應答
        private void RejectReply(List<uint> intArgs, List<string> strArgs)
        {
            FriendErrno errno = (FriendErrno)intArgs[1];

            string acc = null;
            // Unlike remove and accept, the account is read whatever the result, so this reply
            // must always carry one string.
            acc = strArgs[0];
            if (errno == FriendErrno.Success)
            {
                _inviteList.Remove(acc);
                _inviteListIds.Remove(acc);
            }

            Event.Dispatch(7, new FriendEvent(errno, acc));
        }

        //更新好友列表應答
        private void FriendListReply(FriendRpcCmd cmd, List<uint> intArgs, List<string> strArgs)
        {
            // An empty JSON array means no entries. If the matching local list is already empty,
            // nothing happens and no event is raised. Otherwise the text becomes "{}", so the code
            // below clears the list and raises its event; with two friends cached, "[]" clears
            // both and raises event 1.
            string result = strArgs[0];
            if (result == "[]")
            {
                if (cmd == FriendRpcCmd.FriendListRply && _friendList.Count == 0)
                {
                    return;
                }
                else if (cmd == FriendRpcCmd.InviteListRply && _inviteList.Count == 0)
                {
                    return;
                }
                else
                {
                    result = "{}";
                }
            }

            // 切換到字典 好友列表
            Dictionary<string, FriendStruct> tempList;
            try
            {
                // A decode failure is logged and leaves the lists and ids unchanged, with no
                // event.
                tempList = (Dictionary<string, FriendStruct>)JsonConvert.DeserializeObject(result, typeof(Dictionary<string, FriendStruct>));
            }
            catch(Exception e)
            {
                TitanUtil.Log.Warn("result decode error: {0}", e.Message);
                return;
            }

            switch (cmd)
            {
                case FriendRpcCmd.FriendListRply:
                    {
                        _friendList.Clear();
                        _friendListIds.Clear();

                        // Entries are re-keyed by the acc inside each value, not the JSON key. Ids
                        // follow the enumeration order of the decoded dictionary, and the Contains
                        // check drops repeated accounts.
                        foreach (KeyValuePair<string, FriendStruct> pair in tempList)
                        {
                            string tmpAcc = pair.Value.acc;
                            _friendList[tmpAcc] = pair.Value;

                            if (_friendListIds.Contains(tmpAcc) == false)
                            {
                                _friendListIds.Add(tmpAcc);
                            }
                        }

                        // The total is reset to the number of decoded friends, replacing any value
                        // from SetInfo or AcceptReply.
                        _totalFriends = _friendList.Count;

                        Event.Dispatch(1, new FriendEvent());
                        break;
                    }

                case FriendRpcCmd.InviteListRply:
                    {
                        _inviteList.Clear();
                        _inviteListIds.Clear();

                        foreach (KeyValuePair<string, FriendStruct> pair in tempList)
                        {
                            string tmpAcc = pair.Value.acc;
                            _inviteList[tmpAcc] = pair.Value;

                            if (_inviteListIds.Contains(tmpAcc) == false)
                            {
                                _inviteListIds.Add(tmpAcc);
                            }
                        }

                        Event.Dispatch(2, new FriendEvent());
                        break;
                    }

                default:
                    break;
            }
        }

        //搜尋結果-應答
        private void SearchReply(List<uint> intArgs, List<string> strArgs)
        {
            // A failed search raises event 3 with only the errno, so listeners get a null
            // _friendStruct.
            FriendErrno errno = (FriendErrno)intArgs[1];

            if (errno != FriendErrno.Success)
            {
                Event.Dispatch(3, new FriendEvent(errno));
            }
            else
            {
                // 切換到字典 好友列表
                string result = strArgs[0];
                FriendStruct tempList;
                try
                {
                    // A failed decode returns without raising any event.
                    tempList = (FriendStruct)JsonConvert.DeserializeObject(result, typeof(FriendStruct));
                }
                catch (Exception e)
                {
                    TitanUtil.Log.Warn("result decode error: {0}", e.Message);
                    return;
                }

                Event.Dispatch(3, new FriendEvent(errno, tempList));
            }
        }

        //送出邀請-應答
        private void InviteReply(List<uint> intArgs, List<string> strArgs)
        {
            FriendErrno errno = (FriendErrno)intArgs[1];

            Event.Dispatch(4, new FriendEvent(errno));
        }

        //設定好友資訊.
        private void SetInfo(List<uint> intArgs, List<string> strArgs)
        {
            // Overwrites the count with intArgs[1] and leaves the friend dictionaries alone.
            _totalFriends = (int)intArgs[1];
        }

        //收到有人要加我好友通知
        private void HasInvite(List<uint> intArgs, List<string> strArgs)
        {
            // Raises event 8, then setting HasInviteFl raises event 11, so listeners get two
            // events per notice.
            Event.Dispatch(8, new FriendEvent());
            HasInviteFl = true;
        }

        //更新助力好友列表應答
        private void AssistListReply(List<uint> intArgs, List<string> strArgs)
        {
            string result = strArgs[0];
            // Unlike FriendListReply, "[]" here leaves the previous assist list in place.
            if (result == "[]")
            {
                return;
            }

            // 切換到字典 助力列表
            Dictionary<string, AssistStruct> tempList;
            try
            {
                tempList = (Dictionary<string, AssistStruct>)JsonConvert.DeserializeObject(result, typeof(Dictionary<string, AssistStruct>));
            }
            catch(Exception e)
            {
                TitanUtil.Log.Warn("result decode error: {0}", e.Message);
                return;
            }
            // Clearing happens only after a good decode, so a bad payload keeps the old list.
            _assistList.Clear();
            _assistListIds.Clear();

            var sortList = new Dictionary<string, int>();

            foreach (KeyValuePair<string, AssistStruct> pair in tempList)
            {
                string tmpAcc = pair.Value.acc;
                int tmpFriendship = pair.Value.friendship_point;
                _assistList[tmpAcc] = pair.Value;
                sortList[tmpAcc] = tmpFriendship;
            }

            // Sorts accounts by friendship_point, highest first; A with 5 and B with 9 give the
            // order B, A. List.Sort is not stable, so accounts with equal points have no fixed
            // order.
            List<KeyValuePair<string, int>> list_Data = new List<KeyValuePair<string, int>>(sortList);
            list_Data.Sort(delegate(KeyValuePair<string, int> s1, KeyValuePair<string, int> s2)
            {
                return s2.Value.CompareTo(s1.Value);
            });

            foreach (var pair in list_Data)
            {
                if (_assistListIds.Contains(pair.Key) == false)
                {
                    _assistListIds.Add(pair.Key);
                }
            }

            Event.Dispatch(9, new FriendEvent());
        }

        //設定助力好友應答
        private void SetAssistReply(List<uint> intArgs, List<string> strArgs)
        {
            FriendErrno errno = (FriendErrno)intArgs[1];

            // The event carries _nowAssist as the caller set it before sending. The reply does not
            // change it, even on failure.
            Event.Dispatch(10, new FriendEvent(errno, _nowAssist));
        }

        //切換場景後做的設定助力好友           
        private void LoginSetAssistData(List<uint> intArgs, List<string> strArgs)
        {
            string result = strArgs[0];
            // Both "[]" and a JSON null keep the current assist.
            if (result == "[]")
            {
                return;
            }

            // 切換到助力好友資料
            AssistStruct tempList;
            try
            {
                tempList = (AssistStruct)JsonConvert.DeserializeObject(result, typeof(AssistStruct));
            }
            catch (Exception e)
            {
                TitanUtil.Log.Warn("result decode error: {0}", e.Message);
                return;
            }
            if (tempList != null)
                _nowAssist = tempList;
        }

        private void ShowGetAssistRewardMsg(List<uint> intArgs, List<string> strArgs)
        {
            // A message is shown only on success with a positive amount in intArgs[2], which is
            // passed as its text.
            var errno = (FriendErrno)intArgs[1];

            if (errno == FriendErrno.Success)
            {
                int val = (int)intArgs[2];
                if (val > 0)
                    SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.LoginGetAssistReward, null, new object[] { val.ToString() });
            }
        }
    }
}
