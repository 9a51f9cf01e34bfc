/*
 * Runs a friend screen with three tabs, only one visible at a time: the friend list, received
 * invites and account search. OnPanelAwake does the setup in order: singletons first, then the row
 * pools, the search row and the tweens. It must finish before OnPanelStart wires the buttons,
 * because the search row's invite button is only found during setup. Each tab switch goes through
 * ResetPanel, which shows one tab and sends a request on the player's friend component. The public
 * Set...List and ...Reply methods then rebuild the rows from that component's lists, reusing a
 * fixed pool of row objects through GridDragChange. Leaving plays an exit tween and then
 * dispatches event 1; tapping a row dispatches event 2 carrying the friend's details.
 */
using Game.Common;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Form;
using Game.Core.Gui.Component;
using Game.Core.Scene;
using Game.Form.Row;
using Game.Form.Table;
using Game.Friend;
using Game.Play;
using Game.Play.Friend;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Gui.Panel
{
    /// <summary>
    /// Panel with three friend tabs; it reads all of its data from the player singleton's
    /// PlayerFriend and reports navigation through Event.
    /// </summary>
    public class PanelFriend : Core.Gui.Panel.PanelBase
    {
        #region Serialize fields

        [SerializeField]
        private UIButton homeButton;
        [SerializeField]
        private UIButton listButton;
        [SerializeField]
        private UIButton inviteButton;
        [SerializeField]
        private UIButton searchButton;
        [SerializeField]
        private UIPanel listPanel;
        [SerializeField]
        private UIPanel invitePanel;
        [SerializeField]
        private GameObject searchPanel;
        [SerializeField]
        private GameObject inviteTps; //邀請提示

        [SerializeField]
        private UILabel playerID;
        [SerializeField]
        private UILabel nowFriendCount; //目前好友數
        [SerializeField]
        private UILabel totalFriendCount; //可增加的好友數

        [SerializeField]
        private UIInput searchInput;
        [SerializeField]
        private UIButton searchConfirm;

        #endregion

        #region Private fields

        /// <summary>
        /// Tween group numbers used as keys into _uiTweens: group 1 plays when the panel is
        /// enabled, group 2 plays on leaving.
        /// </summary>
        private readonly int tweensPlayEnter = 1;
        private readonly int tweensPlayExit = 2;

        private Play.Player _player;
        private SceneManager _sceneManager;
        private SceneGlobal _sceneGlobal;
        private CharacterDesignTable _charTable;

        /// <summary>
        /// UIPlayTween components found under this panel, keyed by their tweenGroup; if several
        /// share a group, only the first one found is kept.
        /// </summary>
        private Dictionary<int, UIPlayTween> _uiTweens;

        /// <summary>
        /// The tab currently shown. GridDragChange and SetInviteList read it to decide which data
        /// applies, so it must match the visible panel.
        /// </summary>
        private PanelType _now_panel;

        #region List

        private UICustomScrollView _friendScrollView;
        private UICustomScrollViewItem[] _friendScrollViewItems;
        private UICustomGrid _listGrid;

        /// <summary>
        /// Account picked for removal, held between the confirmation dialog opening and its confirm
        /// callback RemoveFriend.
        /// </summary>
        private string _removeFriendAcc;

        #endregion

        #region Invite

        private UICustomScrollView _inviteScrollView;
        private UICustomScrollViewItem[] _inviteScrollViewItems;
        private UICustomGrid _inviteGrid;

        #endregion

        #region Search

        private FriendData _searchFriend;
        /// <summary>
        /// Invite button on the search result row, taken from that row's FriendData during
        /// InitSearch.
        /// </summary>
        private UIButton _searchInvite;

        #endregion

        #endregion

        public PanelFriend()
        {
        }

        /// <summary>
        /// Dispatcher for this panel's outgoing events; it is created in OnPanelAwake, so nothing
        /// can subscribe before the panel wakes.
        /// </summary>
        public EventDispatcher<PanelFriendEvent> Event
        {
            get;
            private set;
        }

        protected override void OnPanelAwake()
        {
            Event = new EventDispatcher<PanelFriendEvent>();

            // InitInstance must come first, because Init reads _player and the design table
            // straight away.
            InitInstance();

            Init();
        }

        protected override void OnPanelStart()
        {
            EventDelegate.Add(homeButton.onClick, Home);
            EventDelegate.Add(listButton.onClick, SwitchList);
            EventDelegate.Add(inviteButton.onClick, SwitchInvite);
            EventDelegate.Add(searchButton.onClick, SwitchSearch);

            EventDelegate.Add(searchConfirm.onClick, SearchConfirm);
            // _searchInvite is null until InitSearch has run, so this wiring relies on
            // OnPanelAwake having finished first.
            EventDelegate.Add(_searchInvite.onClick, SearchInvite);
        }

        protected override void OnPanelUpdate()
        {
        }

        protected override void OnPanelEnable()
        {
            // Looking up group 1 with the indexer throws if no child UIPlayTween has that group;
            // the truth test only handles a destroyed component.
            if (_uiTweens[tweensPlayEnter])
            {
                _uiTweens[tweensPlayEnter].Play(true);
            }

            // Reopens whichever tab was last shown, so its data is requested again each time the
            // panel is enabled.
            ResetPanel(_now_panel);

            //邀請提示
            CheckHasInvite();
        }

        protected override void OnPanelDisable()
        {
        }

        protected override void OnPanelDestroy()
        {
            // Only these three references are released; _sceneGlobal is left as it is.
            _player = null;
            _sceneManager = null;
            _charTable = null;
        }

        #region Private methods

        private void InitInstance()
        {
            _player = SingletonBase<Play.Player>.Instance;
            _sceneManager = SingletonBase<SceneManager>.Instance;
            _sceneGlobal = SingletonBase<SceneGlobal>.Instance;
            _charTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>();
        }

        private void Init()
        {
            _now_panel = PanelType.List;

            //playerID
            playerID.text = _player.PlayerAcc.Acc.ToUpper();
            //目前好友數
            nowFriendCount.text = _player.PlayerFriend.TotalFriends.ToString();
            // The denominator is always the literal 30 and does not come from the player's data.
            totalFriendCount.text = "/" + 30.ToString();

            // All three tab roots are switched on here, because GetComponentsInChildren skips
            // inactive objects; the Init*List methods then find every pooled row and hide it
            // themselves.
            listPanel.gameObject.SetActive(true);
            invitePanel.gameObject.SetActive(true);
            searchPanel.gameObject.SetActive(true);

            InitFriendList();
            InitInviteList();
            InitSearch();
            InitUiTweens();
        }

        private void InitUiTweens()
        {
            _uiTweens = new Dictionary<int, UIPlayTween>();
            // Collects every UIPlayTween below this panel. A duplicate group is logged and
            // skipped, so a group keeps its first component.
            foreach (var plTw in GetComponentsInChildren<UIPlayTween>())
            {
                if (_uiTweens.ContainsKey(plTw.tweenGroup))
                {
                    TitanUtil.Log.Warn("Multiple 'UIPlayTween' components have the same tween group {0}", plTw.tweenGroup);
                    continue;
                }

                // Both reset flags make each Play start from the tween's beginning, even after the
                // panel has been disabled part-way through a tween.
                plTw.resetOnPlay = true;
                plTw.resetIfDisabled = true;
                _uiTweens[plTw.tweenGroup] = plTw;
            }

            // When the exit tween (group 2) finishes, it calls HomeOnFinished. A group 2 tween
            // must exist, or this indexer throws.
            EventDelegate.Add(_uiTweens[tweensPlayExit].onFinished,
            delegate()
            {
                HomeOnFinished();
            }, false);
        }

        private void InitFriendList()
        {
            _friendScrollView = listPanel.gameObject.GetComponent<UICustomScrollView>();
            // The first child of the list panel must carry the UICustomGrid. The rows under it
            // form a fixed pool, and rows past the visible count are refilled through
            // onDragChangeItem.
            _listGrid = listPanel.transform.GetChild(0).GetComponent<UICustomGrid>();
            _listGrid.onDragChangeItem = GridDragChange;
            _friendScrollViewItems = _listGrid.gameObject.GetComponentsInChildren<UICustomScrollViewItem>();
            for (int i = 0; i < _friendScrollViewItems.Length; i++)
            {
                // Each pooled row must carry FriendData; its buttons are switched on and then the
                // row is hidden until data arrives.
                FriendData friend = _friendScrollViewItems[i].gameObject.GetComponent<FriendData>();
                SetBtn(friend);
                _friendScrollViewItems[i].gameObject.SetActive(false);
            }
        }

        private void InitInviteList()
        {
            _inviteScrollView = invitePanel.gameObject.GetComponent<UICustomScrollView>();
            _inviteGrid = invitePanel.transform.GetChild(0).GetComponent<UICustomGrid>();
            // Both grids share GridDragChange, which uses _now_panel to pick the data source.
            _inviteGrid.onDragChangeItem = GridDragChange;
            _inviteScrollViewItems = _inviteGrid.gameObject.GetComponentsInChildren<UICustomScrollViewItem>();

            for (int i = 0; i < _inviteScrollViewItems.Length; i++)
            {
                FriendData friend = _inviteScrollViewItems[i].gameObject.GetComponent<FriendData>();
                SetBtn(friend);
                _inviteScrollViewItems[i].gameObject.SetActive(false);
            }
        }

        private void InitSearch()
        {
            // The result row is taken from child index 3 of the search panel and must carry
            // FriendData.
            _searchFriend = searchPanel.transform.GetChild(3).GetComponent<FriendData>();
            _searchInvite = _searchFriend.inviteBtn;
        }

        /// <summary>
        /// 跨面板調用都應該重新設定
        /// </summary>
        /// <param name="friend"></param>
        private void SetBtn(FriendData friend)
        {
            // Switches on each action button the row actually has; buttons missing from a row's
            // FriendData are skipped.
            if (friend.removeBtn)
            {
                friend.removeBtn.gameObject.SetActive(true);
            }
            if (friend.acceptBtn)
            {
                friend.acceptBtn.gameObject.SetActive(true);
            }
            if (friend.rejectBtn)
            {
                friend.rejectBtn.gameObject.SetActive(true);
            }
            if (friend.inviteBtn)
            {
                friend.inviteBtn.gameObject.SetActive(true);
            }
        }

        #region Check && ShowErrorMsg

        private void ShowErrorMsg(FriendErrno errno)
        {
            // Maps each FriendErrno to the SysMsgID of the same name; any value not listed,
            // Success included, falls back to FriendUnknowError.
            if (_sceneManager)
            {
                SysMsgID msg;
                switch (errno)
                {
                    case FriendErrno.FriendbookNotReady:
                        msg = SysMsgID.FriendbookNotReady;
                        break;
                    case FriendErrno.FriendbookFetchError:
                        msg = SysMsgID.FriendbookFetchError;
                        break;
                    case FriendErrno.FriendAlreadyExist:
                        msg = SysMsgID.FriendAlreadyExist;
                        break;
                    case FriendErrno.FriendNotExist:
                        msg = SysMsgID.FriendNotExist;
                        break;
                    case FriendErrno.SelfOverflow:
                        msg = SysMsgID.SelfOverflow;
                        break;
                    case FriendErrno.FriendOverflow:
                        msg = SysMsgID.FriendOverflow;
                        break;
                    case FriendErrno.AddSelf:
                        msg = SysMsgID.AddSelf;
                        break;
                    case FriendErrno.SelfEmpty:
                        msg = SysMsgID.SelfEmpty;
                        break;
                    case FriendErrno.FriendEmpty:
                        msg = SysMsgID.FriendEmpty;
                        break;
                    case FriendErrno.FindTargetNotExist:
                        msg = SysMsgID.FindTargetNotExist;
                        break;
                    case FriendErrno.InviteSelf:
                        msg = SysMsgID.InviteSelf;
                        break;
                    case FriendErrno.AlreadyIsFriend:
                        msg = SysMsgID.AlreadyIsFriend;
                        break;
                    default:
                        msg = SysMsgID.FriendUnknowError;
                        break;
                }
                _sceneGlobal.ShowErrorMsg(msg, CloseErrorMsg, errno);
                // Marks on the friend component that an error dialog is open; CloseErrorMsg clears
                // the mark again.
                _player.PlayerFriend._showErrorMsg = true;
            }
        }

        private void CloseErrorMsg()
        {
            if (_sceneGlobal)
            {
                // Closing any of this panel's dialogs disables the scene collider and clears both
                // dialog marks, for removal and for errors.
                _sceneGlobal.SetColliderEnable(false);

                _player.PlayerFriend._showRemoveMsg = false;
                _player.PlayerFriend._showErrorMsg = false;
            }
        }

        #endregion

        private void SetIconData(UISprite data, int character)
        {
            // Character 0 is shown with character 2's icon. For example, a friend with character 0
            // gets its icon from _charTable.GetDesignData(2).icon.
            if (character == 0)
            {
                character = 2;
            }
            CharacterDesignData cd = _charTable.GetDesignData(character);
            int iconID = cd.icon;
            var ctrl = data.gameObject.GetAddComponent<AssignAtlasCtrl>();
            ctrl.SetIconAtlasById(iconID, null);
        }

        #region MENU

        public void Home()
        {
            if (_uiTweens[tweensPlayExit])
            {
                _uiTweens[tweensPlayExit].Play(true);
            }
            // Input stays locked while the exit tween plays; event 1 is only dispatched once that
            // tween finishes.
            SingletonBase<SceneGlobal>.Instance.InputKey.Lock = true;
        }

        private void HomeOnFinished()
        {
            Event.Dispatch(1, new PanelFriendEvent());
        }

        private void SwitchList()
        {
            // Tapping the tab that is already shown does nothing, so its request is not sent
            // again.
            if (_now_panel == PanelType.List) return;
            ResetPanel(PanelType.List);
        }

        private void SwitchInvite()
        {
            if (_now_panel == PanelType.Invite) return;
            ResetPanel(PanelType.Invite);
        }

        private void SwitchSearch()
        {
            if (_now_panel == PanelType.Search) return;
            ResetPanel(PanelType.Search);
        }

        /// <summary>
        /// 跨面板重新設定
        /// </summary>
        /// <param name="pt"></param>
        private void ResetPanel(PanelType pt)
        {
            // Record the new tab first, because GridDragChange and SetInviteList read _now_panel.
            _now_panel = pt;
            switch (pt)
            {
                case PanelType.List:
                    {
                        listPanel.gameObject.SetActive(true);
                        invitePanel.gameObject.SetActive(false);
                        searchPanel.gameObject.SetActive(false);

                        // The coroutine only waits for completion or a timeout; the rows are
                        // refilled later through SetFriendList.
                        FriendRpcReq req = _player.PlayerFriend.SendGetFriendListReq();
                        StartCoroutine(WaitFriendRpcReq(req));
                    }
                    break;
                case PanelType.Invite:
                    {
                        listPanel.gameObject.SetActive(false);
                        invitePanel.gameObject.SetActive(true);
                        searchPanel.gameObject.SetActive(false);
                        // Opening the invite tab clears the pending-invite flag and hides its tip.
                        // It then sends two requests, each watched by its own coroutine, both
                        // running at the same time.
                        inviteTps.SetActive(false);

                        _player.PlayerFriend.HasInviteFl = false;
                        FriendRpcReq req = _player.PlayerFriend.SendDisableInviteNotiveReq();
                        StartCoroutine(WaitFriendRpcReq(req));
                        FriendRpcReq req2 = _player.PlayerFriend.SendGetInviteListReq();
                        StartCoroutine(WaitFriendRpcReq(req2));
                    }
                    break;
                case PanelType.Search:
                    {
                        listPanel.gameObject.SetActive(false);
                        invitePanel.gameObject.SetActive(false);
                        searchPanel.gameObject.SetActive(true);
                        // Returns the search tab to its input state: confirm button shown and the
                        // previous result row hidden.
                        searchConfirm.gameObject.SetActive(true);
                        _searchFriend.gameObject.SetActive(false);
                    }
                    break;
            }
        }
        #endregion

        #region Grid Drag

        private void SearchConfirm()
        {
            OnSubmit();
        }

        /// <summary>
        /// Called by a grid when a row is recycled while dragging. It returns false when idx is
        /// outside the current tab's data. For example, with 3 friends, idx 3 is rejected and idx 2
        /// refills the row. On the search tab the bound comes from InviteList, but no row is filled
        /// and true is returned.
        /// </summary>
        private bool GridDragChange(int idx, UICustomScrollViewItem item)
        {
            int dataCount;
            if (_now_panel == PanelType.List)
            {
                dataCount = _player.PlayerFriend.FriendList.Count;
            }
            else
            {
                dataCount = _player.PlayerFriend.InviteList.Count;
            }

            if (idx < 0 || idx >= dataCount)
            {
                return false;
            }

            switch(_now_panel)
            {
                case PanelType.List:
                    SetFriendListGrid(idx, item);
                    break;
                case PanelType.Invite:
                    SetInviteListGrid(idx, item);
                    break;
                default:
                    break;
            }

            return true;
        }

        #endregion

        private string TimeToText(double time)
        {
            // Builds the Unix epoch with an unspecified kind; ToLocalTime treats that as UTC. For
            // example, time 86400 is 1970/01/02 00:00 UTC before it is shifted to local time.
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            dt = dt.AddSeconds(time).ToLocalTime();
            // Fixed "yyyy/MM/dd HH:mm" form with zero padding, e.g. 2020/03/05 09:07.
            string text = string.Format("{0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2}",
                dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute);
            return text;
        }

        #region List

        public void SetFriendList()
        {
            // Fills the first dataCount pooled rows and hides the rest. With 5 rows and 3 friends,
            // rows 0 to 2 are shown and rows 3 and 4 are hidden. With more friends than rows, the
            // extra friends appear as rows are recycled in GridDragChange.
            int dataCount = _player.PlayerFriend.FriendList.Count;
            for (int i = 0; i < _friendScrollViewItems.Length; i++)
            {
                GameObject item = _friendScrollViewItems[i].gameObject;
                if (i >= dataCount)
                {
                    item.SetActive(false);
                    continue;
                }
                item.SetActive(true);
                SetFriendData(i, item);
            }
            _listGrid.Reposition();
            nowFriendCount.text = dataCount.ToString();

            // The scroll view goes back to its start after each rebuild.
            _friendScrollView.ResetPosition();
        }

        private void SetFriendListGrid(int idx, UICustomScrollViewItem item)
        {
            SetFriendData(idx, item.gameObject);
        }

        private void SetFriendData(int idx, GameObject go)
        {
            FriendData data = go.GetComponent<FriendData>();

            // idx selects an account from FriendListIds, which then keys FriendList. The two
            // collections must agree, or the lookup throws.
            string accID = _player.PlayerFriend.FriendListIds[idx];
            FriendStruct friend = _player.PlayerFriend.FriendList[accID];
            data._friend = friend;

            data.friendName.text = friend.name;

            data.lv.text = friend.lv.ToString();
            data.score.text = friend.score.ToString();
            data.ends.text = friend.ending.ToString();
            SetIconData(data.character, friend.character);
            data.lastLognTime.text = TimeToText(friend.last_login_time);

            // onClick is assigned rather than added, so a recycled row keeps only the latest
            // handler.
            data.removeBtn.gameObject.GetAddComponent<UJUIEventListener>().onClick = ShowRemoveMsg;

            UJUIEventListener tpsUEL = go.GetAddComponent<UJUIEventListener>();
            // The row-wide listener opens the friend info through FriendInfoOnClick, using a 0.7
            // second cooldown value.
            tpsUEL.cdTime = 0.7f;
            tpsUEL.onClick = FriendInfoOnClick;
        }

        private void ShowRemoveMsg(GameObject o)
        {
            // The remove button's direct parent must be the row that holds FriendData.
            FriendStruct friend = o.transform.parent.GetComponent<FriendData>()._friend;
            _removeFriendAcc = friend.acc;

            if (_sceneGlobal != null)
            {
                // Confirming calls RemoveFriend with the stored account; cancelling only closes
                // the dialog.
                _sceneGlobal.ShowNoticeMsg(SysMsgID.AskRemoveFriend, RemoveFriend, CloseErrorMsg);
                _player.PlayerFriend._showRemoveMsg = true;
            }
        }

        private void RemoveFriend()
        {
            FriendRpcReq req = _player.PlayerFriend.SendRemoveFriendReq(_removeFriendAcc);
            StartCoroutine(WaitFriendRpcReq(req));

            _player.PlayerFriend._showRemoveMsg = false;
        }

        /// <summary>
        /// Both arguments are ignored; the list is rebuilt whatever the result.
        /// </summary>
        public void RemoveReply(FriendErrno errno, string acc)
        {
            SetFriendList();
        }

        #endregion
        #region Invite

        public void SetInviteList()
        {
            int dataCount = _player.PlayerFriend.InviteList.Count;
            for (int i = 0; i < _inviteScrollViewItems.Length; i++)
            {
                GameObject item = _inviteScrollViewItems[i].gameObject;
                if (i >= dataCount)
                {
                    item.SetActive(false);
                    continue;
                }
                item.SetActive(true);
                SetInviteData(i, item);
            }
            _inviteGrid.Reposition();

            _inviteScrollView.ResetPosition();

            //邀請提示
            if (_now_panel == PanelType.Invite)
            {
                inviteTps.SetActive(false);
            }
        }

        private void SetInviteListGrid(int idx, UICustomScrollViewItem item)
        {
            SetInviteData(idx, item.gameObject);
        }

        private void SetInviteData(int idx, GameObject go)
        {
            // An idx at or past Count is skipped here. GridDragChange bounds it by
            // InviteList.Count, not by this list.
            if (idx >= _player.PlayerFriend.InviteListIds.Count)
            {
                return;
            }

            FriendData data = go.GetComponent<FriendData>();

            string accID = _player.PlayerFriend.InviteListIds[idx];
            // An account missing from InviteList is also skipped, and the row keeps whatever it
            // showed before.
            if (!_player.PlayerFriend.InviteList.ContainsKey(accID))
            {
                return;
            }

            FriendStruct friend = _player.PlayerFriend.InviteList[accID];
            data._friend = friend;

            data.friendName.text = friend.name;

            data.lv.text = friend.lv.ToString();
            data.score.text = friend.score.ToString();
            data.ends.text = friend.ending.ToString();
            if (friend.character == 0)
            {
                friend.character = 2;
            }
            SetIconData(data.character, friend.character);
            data.lastLognTime.text = TimeToText(friend.last_login_time);

            // As with friend rows, the handlers are replaced, so recycled rows do not pile up
            // callbacks. Both buttons must be direct children of the row.
            data.acceptBtn.gameObject.GetAddComponent<UJUIEventListener>().onClick = InviteAccept;
            data.rejectBtn.gameObject.GetAddComponent<UJUIEventListener>().onClick = InviteReject;

            UJUIEventListener tpsUEL = go.GetAddComponent<UJUIEventListener>();
            tpsUEL.cdTime = 0.7f;
            tpsUEL.onClick = FriendInfoOnClick;
        }

        private void InviteAccept(GameObject o)
        {
            FriendStruct friend = o.transform.parent.GetComponent<FriendData>()._friend;

            FriendRpcReq req = _player.PlayerFriend.SendInviteAcceptReq(friend.acc);
            StartCoroutine(WaitFriendRpcReq(req));
        }

        private void InviteReject(GameObject o)
        {
            FriendStruct friend = o.transform.parent.GetComponent<FriendData>()._friend;

            FriendRpcReq req = _player.PlayerFriend.SendInviteRejectReq(friend.acc);
            StartCoroutine(WaitFriendRpcReq(req));
        }

        public void AcceptReply(FriendErrno errno, string acc)
        {
            // Only Success is silent; every other value is shown as an error.
            if (errno != FriendErrno.Success)
            {
                ShowErrorMsg(errno);
            }
            SetInviteList();

            // The friend count is refreshed here, because SetInviteList does not touch it.
            nowFriendCount.text = _player.PlayerFriend.TotalFriends.ToString();
        }

        public void RejectReply(FriendErrno errno, string acc)
        {
            if (errno != FriendErrno.Success)
            {
                ShowErrorMsg(errno);
            }
            SetInviteList();
        }

        #endregion

        #region Search

        /// <summary>
        /// Shows the tip unconditionally; if the invite tab is open, the next SetInviteList hides
        /// it again.
        /// </summary>
        public void HasInvite()
        {
            inviteTps.SetActive(true);
        }

        private void CheckHasInvite()
        {
            if (_player.PlayerFriend.HasInviteFl)
            {
                inviteTps.SetActive(true);
            }
            else
            {
                inviteTps.SetActive(false);
            }
        }

        public void SearchReply(FriendErrno errno, FriendStruct friend)
        {
            if (errno == FriendErrno.Success)
            {
                // A successful reply with a null friend resets the search tab to its input state,
                // through SetSearchFriend.
                SetSearchFriend(friend);
            }
            else
            {
                ShowErrorMsg(errno);
            }
        }

        private void SetSearchFriend(FriendStruct friend)
        {
            if (friend == null)
            {
                _searchFriend.gameObject.SetActive(false);
                searchConfirm.gameObject.SetActive(true);
                return;
            }

            _searchFriend._friend = friend;
            _searchFriend.friendName.text = friend.name;

            _searchFriend.lv.text = friend.lv.ToString();
            _searchFriend.score.text = friend.score.ToString();
            _searchFriend.ends.text = friend.ending.ToString();
            SetIconData(_searchFriend.character, friend.character);
            _searchFriend.lastLognTime.text = friend.last_login_time.ToString();
            _searchFriend.lastLognTime.text = TimeToText(friend.last_login_time);
            // A found account replaces the confirm button with the result row until ResetPanel
            // swaps them back.
            searchConfirm.gameObject.SetActive(false);
            _searchFriend.gameObject.SetActive(true);
        }

        private void SetInput()
        {
            EventDelegate.Add(searchInput.onSubmit, OnSubmit);
        }

        private void OnSubmit()
        {
            string input = searchInput.value;
            // Empty input sends nothing. Other input is uppercased, the same form used for the
            // player's own ID label.
            if (input == string.Empty)
            {
                return;
            }
            string acc = input.ToUpper();

            FriendRpcReq req = _player.PlayerFriend.SendSearchReq(acc);
            StartCoroutine(WaitFriendRpcReq(req));

            // The field is cleared right after sending, before any reply arrives.
            searchInput.value = null;
        }

        private void SearchInvite()
        {
            // An empty account sends no invite. _searchFriend._friend is only set by a successful
            // search.
            string acc = _searchFriend._friend.acc;
            if (acc == string.Empty)
            {
                return;
            }

            FriendRpcReq req = _player.PlayerFriend.SendInivteReq(acc);
            StartCoroutine(WaitFriendRpcReq(req));

            // Rerunning the current tab's reset hides the result row and shows the confirm button
            // again.
            ResetPanel(_now_panel);
        }

        public void InviteReply(FriendErrno errno)
        {
            if (errno != FriendErrno.Success)
            {
                ShowErrorMsg(errno);
            }
            else
            {
                // A successful invite shows an info message that closes through CloseErrorMsg; the
                // error mark is set in both branches.
                _sceneGlobal.ShowInfoMsg(SysMsgID.SendInviteFriendReq,
                CloseErrorMsg);
            }
            _player.PlayerFriend._showErrorMsg = true;
        }

        #endregion

        private void FriendInfoOnClick(GameObject item)
        {
            // Copies the row's friend into a FriendInfoData, with ending stored as finaleCount. It
            // goes out as event 2, readable through PanelFriendEvent.Value.
            FriendStruct friend = item.GetComponent<FriendData>()._friend;

            FriendInfoData data = new FriendInfoData();
            data.acc = friend.acc;
            data.name = friend.name;
            data.character = friend.character;
            data.lv = friend.lv;
            data.finaleCount = friend.ending;
            Event.Dispatch(2, new PanelFriendEvent(data));
        }

        #region IEnumerator

        private IEnumerator WaitFriendRpcReq(FriendRpcReq req)
        {
            // A null request ends at once. Otherwise the coroutine polls once per frame until
            // done, and only a timeout is acted on, by showing the timeout message and returning
            // to init.
            if (req == null) yield break;
            while (!req.IsDone)
            {
                yield return null;
            }
            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }
        }

        #endregion

        #endregion
    }
}
