/*
 * Shows the player's achievements in a loaded panel and lets the player switch the group and
 * knight filters, claim one reward or all rewards, and leave with the home button or Esc. On
 * enable, Init sets the filter defaults once and LoadPanel loads the panel asynchronously.
 * OnPanelLoaded then hooks the panel and global events and fills the list through
 * SetAchievementInfo. If achievement data is not ready yet, a coroutine requests it and calls
 * SetAchievementInfo again. Claims go out as RPC coroutines, and their results come back as
 * scene-global events that show notices, refresh the panel and clear _isWaitingReply. On disable,
 * the listeners are removed and the panel is hidden.
 */
namespace Game.Scene.SubScene
{
    using System.Collections;
    using Game.Core.Common;
    using Game.Core.Gui.Panel;
    using Game.Core.Scene;
    using Game.Form.Table;
    using Game.Gui.Panel;
    using Game.Play;
    using Game.Play.Achievement;

    public sealed class SubSceneAchievement : SceneBase
    {
        /// <summary>
        /// Transform that the achievement panel is loaded under.
        /// </summary>
        [UnityEngine.SerializeField]
        private UnityEngine.Transform _panelAnchorAchievement;

        /// <summary>
        /// Null until OnPanelLoaded assigns it, and reset to null on destroy.
        /// </summary>
        private PanelAchievement _panelAchievement;

        /// <summary>
        /// Current filter. _knightID only changes the list when the group is Story; any other group
        /// queries character 0.
        /// </summary>
        private GroupTypes _groupType;
        private int _knightID;

        /// <summary>
        /// Only Awake sets this back to false, so the filter set by Init survives disable and
        /// enable, and a re-enabled scene keeps the last selection.
        /// </summary>
        private bool _isInited;
        /// <summary>
        /// Guards against a second reward request while one is in flight; it is cleared by the
        /// reward reply handlers and when the scene is disabled, not on timeout or error.
        /// </summary>
        private bool _isWaitingReply;

        public SubSceneAchievement()
            : base()
        {
        }

        protected override void OnSceneAwake()
        {
            _isInited = false;
            SceneName = "achievement";
        }

        protected override void OnSceneStart()
        {
        }

        protected override void OnSceneUpdate()
        {
        }

        /// <summary>
        /// Init must run before LoadPanel so that _groupType and _knightID are set before
        /// OnPanelLoaded calls SetAchievementInfo.
        /// </summary>
        protected override void OnSceneEnabled()
        {
            Init();
            LoadPanel();
        }

        protected override void OnSceneDisabled()
        {
            UnInit();
        }

        protected override void OnSceneDestroy()
        {
            // Nothing is cleared while the game runtime is shutting down.
            if (GameRuntime.IsShuttingDown)
            {
                return;
            }

            _panelAchievement = null;
        }

        protected override void OnSceneSwitched()
        {
        }

        /// <summary>
        /// Polls the claim request once per frame and handles only failure. Timeout is checked
        /// first, so a timed-out request shows only the timeout message. On success the reward is
        /// shown by OnReceiveRewardItem when ON_RECEIVE_ACHV_REWARD arrives, not here.
        /// </summary>
        private IEnumerator SendRewardItemRpcRequest(int achvID)
        {
            AchievementRpcReq req = Player.Instance.PlayerAchievement.ReceiveRewardItem(achvID);
            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }

            if (null != req.Error)
            {
                SceneGlobal.Instance.ShowErrorMsgAndReturnInit();
                yield break;
            }
        }

        /// <summary>
        /// Same polling as the single claim, but for every claimable reward in the given group.
        /// Success is handled by OnReceiveRewardItemAll.
        /// </summary>
        private IEnumerator SendRewardItemAllRpcRequest(int groupType)
        {
            AchievementRpcReq req = Player.Instance.PlayerAchievement.ReceiveRewardItemAll(groupType);
            while (!req.IsDone)
            {
                yield return null;
            }
            
            if (req.TimeOut)
            {
                SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }

            if (null != req.Error)
            {
                SceneGlobal.Instance.ShowErrorMsgAndReturnInit();
                yield break;
            }
        }

        /// <summary>
        /// Esc is ignored while the scene is inactive, before the panel has loaded, or while the
        /// panel's tween group is playing.
        /// </summary>
        private void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (null == _panelAchievement || _panelAchievement.IsTweenGroupPlaying)
            {
                return;
            }

            // The input lock is released by SceneOnDone, which HomeOnClick reaches straight away.
            SceneGlobal.Instance.InputKey.Lock = true;

            HomeOnClick(null);
        }

        /// <summary>
        /// Builds separate change notices for attributes and items, and only for lists that are not
        /// empty. For example, two attrs and zero items give one AttrChange notice holding two
        /// id/amount pairs and no item notice.
        /// </summary>
        private void OnReceiveRewardItem(SceneGlobalEvent evt)
        {
            // A null reward means nothing to show; the panel is still refreshed and claims allowed again.
            AchievementReward awardList = Player.Instance.PlayerAchievement.GetReward();
            if (awardList == null)
            {
                _panelAchievement.Refresh();
                _isWaitingReply = false;
                return;
            }

            if (awardList.Attrs.Count > 0)
            {
                Game.Common.ChangeNoticeData attrChange = new Game.Common.ChangeNoticeData(Game.Common.NoticeType.AttrChange);

                for (int i = 0; i < awardList.Attrs.Count; i++)
                {
                    attrChange.SetChangeIdAndValue(awardList.Attrs[i].ID, awardList.Attrs[i].Amount);
                }

                SceneGlobal.Instance.ShowChangeNotice(attrChange);
            }

            if (awardList.Items.Count > 0)
            {
                Game.Common.ChangeNoticeData itemChange = new Game.Common.ChangeNoticeData(Game.Common.NoticeType.ItemChange);

                for (int i = 0; i < awardList.Items.Count; i++)
                {
                    itemChange.SetChangeIdAndValue(awardList.Items[i].ID, awardList.Items[i].Amount);
                }

                SceneGlobal.Instance.ShowChangeNotice(itemChange);
            }

            _panelAchievement.Refresh();
            _isWaitingReply = false;
        }

        /// <summary>
        /// Claiming all shows one fixed system message instead of per-item notices.
        /// </summary>
        private void OnReceiveRewardItemAll(SceneGlobalEvent evt)
        {
            SceneGlobal.Instance.ShowInfoMsg(Game.Common.SysMsgID.AchievementRewardReceiveAll);
            _panelAchievement.Refresh();

            _isWaitingReply = false;
        }

        /// <summary>
        /// The event value is cast to GroupTypes. The list is rebuilt only when the group actually
        /// changes, so choosing the current tab again does nothing.
        /// </summary>
        private void GroupTypeOnChange(PanelAchievementEvent evt)
        {
            if (_groupType != (GroupTypes)evt.Value)
            {
                _groupType = (GroupTypes)evt.Value;
                SetAchievementInfo();
            }
        }

        /// <summary>
        /// A changed knight triggers a rebuild in any group, but the query uses it only for Story.
        /// </summary>
        private void KnightOnChange(PanelAchievementEvent evt)
        {
            if (_knightID != (int)evt.Value)
            {
                _knightID = (int)evt.Value;
                SetAchievementInfo();
            }
        }

        /// <summary>
        /// The flag is set before the coroutine starts, so a second click in the same frame is
        /// already refused.
        /// </summary>
        private void RewardItemOnClick(PanelAchievementEvent evt)
        {
            if (_isWaitingReply)
            {
                return;
            }

            _isWaitingReply = true;

            int achvID = (int)evt.Value;
            StartCoroutine(SendRewardItemRpcRequest(achvID));
        }

        private void RewardItemALLOnClick(PanelAchievementEvent evt)
        {
            if (_isWaitingReply)
            {
                return;
            }

            _isWaitingReply = true;

            // Claim-all always targets the group selected at the moment of the click.
            int groupType = (int)_groupType;
            StartCoroutine(SendRewardItemAllRpcRequest(groupType));
        }

        /// <summary>
        /// The event argument is unused; the Esc handler passes null.
        /// </summary>
        private void HomeOnClick(PanelAchievementEvent evt)
        {
            SceneOnDone();
        }

        /// <summary>
        /// Asynchronous; the panel becomes usable only in OnPanelLoaded.
        /// </summary>
        private void LoadPanel()
        {
            SingletonBase<PanelManager>.Instance.LoadPanel("panel_achievement", _panelAnchorAchievement, OnPanelLoaded);
        }

        /// <summary>
        /// Order matters here. The global reward handlers dereference _panelAchievement, so they
        /// are registered only after it is assigned. SetAchievementInfo comes last because it needs
        /// the panel listeners and design tables in place.
        /// </summary>
        private void OnPanelLoaded(string panelName, UnityEngine.GameObject panelGo, PanelException exception, params object[] args)
        {
            switch (panelName)
            {
                case "panel_achievement":
                    {
                        _panelAchievement = panelGo.GetComponent<PanelAchievement>();

                        InitPanelAchievement();

                        ActiveSceneGlobalEvent(true);

                        Progress = 1.0f;

                        SetAchievementInfo();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The HasListener checks stop repeated enables from adding the same handler twice. The
        /// panel then gets the character, item and system cost design tables it renders from.
        /// </summary>
        private void InitPanelAchievement()
        {
            if (null != _panelAchievement)
            {
                if (!_panelAchievement.Event.HasListener(PanelAchievementEventType.GROUP_ON_CHANGE, GroupTypeOnChange))
                {
                    _panelAchievement.Event.AddListener(PanelAchievementEventType.GROUP_ON_CHANGE, GroupTypeOnChange);
                }

                if (!_panelAchievement.Event.HasListener(PanelAchievementEventType.KNIGHT_ON_CHANGE, KnightOnChange))
                {
                    _panelAchievement.Event.AddListener(PanelAchievementEventType.KNIGHT_ON_CHANGE, KnightOnChange);
                }

                if (!_panelAchievement.Event.HasListener(PanelAchievementEventType.HOME_ON_CLICK, HomeOnClick))
                {
                    _panelAchievement.Event.AddListener(PanelAchievementEventType.HOME_ON_CLICK, HomeOnClick);
                }

                if (!_panelAchievement.Event.HasListener(PanelAchievementEventType.REWARD_ITEM_ON_CLICK, RewardItemOnClick))
                {
                    _panelAchievement.Event.AddListener(PanelAchievementEventType.REWARD_ITEM_ON_CLICK, RewardItemOnClick);
                }

                if (!_panelAchievement.Event.HasListener(PanelAchievementEventType.REWARD_ITEM_ALL_ON_CLICK, RewardItemALLOnClick))
                {
                    _panelAchievement.Event.AddListener(PanelAchievementEventType.REWARD_ITEM_ALL_ON_CLICK, RewardItemALLOnClick);
                }

                _panelAchievement.SetDesignTables(

                    SingletonBase<Game.Core.Form.DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>(),
                    SingletonBase<Game.Core.Form.DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>(),
                    SingletonBase<Game.Core.Form.DesignTableManager>.Instance.GetDesignTable<SystemCostDesignTable>());
            }
        }

        /// <summary>
        /// Only the first call after Awake resets the filter to the Common group with knight 0.
        /// </summary>
        private void Init()
        {
            if (_isInited)
            {
                return;
            }

            _groupType = GroupTypes.Common;
            _knightID = 0;

            _isInited = true;
        }

        /// <summary>
        /// Clearing _isWaitingReply here lets claims work after re-enable even if a reply never
        /// arrived while the scene was disabled.
        /// </summary>
        private void UnInit()
        {
            if (null != _panelAchievement)
            {
                _panelAchievement.Event.RemoveListener(PanelAchievementEventType.GROUP_ON_CHANGE, GroupTypeOnChange);
                _panelAchievement.Event.RemoveListener(PanelAchievementEventType.KNIGHT_ON_CHANGE, KnightOnChange);
                _panelAchievement.Event.RemoveListener(PanelAchievementEventType.HOME_ON_CLICK, HomeOnClick);
                _panelAchievement.Event.RemoveListener(PanelAchievementEventType.REWARD_ITEM_ON_CLICK, RewardItemOnClick);
                _panelAchievement.Event.RemoveListener(PanelAchievementEventType.REWARD_ITEM_ALL_ON_CLICK, RewardItemALLOnClick);

                _panelAchievement.SetActive(false);
            }

            ActiveSceneGlobalEvent(false);

            _isWaitingReply = false;
        }

        /// <summary>
        /// When achievement data is ready, this pushes the point total and the top-level list for
        /// the current filter. Otherwise it starts RegisterAchievementHandlerAndInitData, which
        /// calls back here once the data is ready.
        /// </summary>
        private void SetAchievementInfo()
        {
            if (Player.Instance.PlayerAchievement.IsReady)
            {
                int point = Player.Instance.PlayerAchievement.GetPoint();
                _panelAchievement.SetPoint(point);

                // For example, Story with _knightID 3 queries (Story, 3), while Common with
                // _knightID 3 queries (Common, 0).
                System.Collections.Generic.List<Achievement> tempList =
                    _groupType == GroupTypes.Story ?
                    Player.Instance.PlayerAchievement.GetTopLevelListByTypeAndCharacter(_groupType, _knightID) :
                    Player.Instance.PlayerAchievement.GetTopLevelListByTypeAndCharacter(_groupType, 0);

                _panelAchievement.SetActive(true);
                _panelAchievement.DoSetAndShowParentList(tempList);               
            }
            else
            {
                StartCoroutine(RegisterAchievementHandlerAndInitData());
            }
        }

        /// <summary>
        /// Adding listeners is guarded against duplicates; removing them is done unconditionally.
        /// </summary>
        private void ActiveSceneGlobalEvent(bool active)
        {
            if (active)
            {
                if (!SceneGlobal.Instance.Event.HasListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown))
                {
                    SceneGlobal.Instance.Event.AddListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
                }

                if (!SceneGlobal.Instance.Event.HasListener(SceneGlobalEventType.ON_RECEIVE_ACHV_REWARD, OnReceiveRewardItem))
                {
                    SceneGlobal.Instance.Event.AddListener(SceneGlobalEventType.ON_RECEIVE_ACHV_REWARD, OnReceiveRewardItem);
                }

                if (!SceneGlobal.Instance.Event.HasListener(SceneGlobalEventType.ON_RECEIVE_ACHV_REWARD_ALL, OnReceiveRewardItemAll))
                {
                    SceneGlobal.Instance.Event.AddListener(SceneGlobalEventType.ON_RECEIVE_ACHV_REWARD_ALL, OnReceiveRewardItemAll);
                }
            }
            else
            {
                SceneGlobal.Instance.Event.RemoveListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
                SceneGlobal.Instance.Event.RemoveListener(SceneGlobalEventType.ON_RECEIVE_ACHV_REWARD, OnReceiveRewardItem);
                SceneGlobal.Instance.Event.RemoveListener(SceneGlobalEventType.ON_RECEIVE_ACHV_REWARD_ALL, OnReceiveRewardItemAll);
            }
        }

        /// <summary>
        /// Setting IsDone ends the scene, and any input lock taken on Esc is released.
        /// </summary>
        private void SceneOnDone()
        {
            IsDone = true;

            if (SceneGlobal.Instance.InputKey.Lock)
            {
                SceneGlobal.Instance.InputKey.Lock = false;
            }
        }

        /// <summary>
        /// A timeout shows the message but does not stop the coroutine. Whether data arrived
        /// decides the outcome: if it is still not ready, the scene ends; if it is ready,
        /// SetAchievementInfo runs its ready branch, so this never loops.
        /// </summary>
        private IEnumerator RegisterAchievementHandlerAndInitData()
        {
            AchievementRpcReq req = Player.Instance.PlayerAchievement.RequestInitData();
            while (!req.IsDone)
            {
                yield return null;
            }
            if (req.TimeOut)
            {
                SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
            }

            if (!Player.Instance.PlayerAchievement.IsReady)
            {
                IsDone = true;
                yield break;
            }

            SetAchievementInfo();
        }
    }
}
