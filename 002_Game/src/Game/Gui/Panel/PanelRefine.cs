/*
 * Runs an equipment refine screen that switches between a selection list, a before/after info view
 * and a result view. Sub-panel events, the back button and the Esc key move CurrentStep, and each
 * change shows and rebinds the matching sub-panel through OnCurrentStepUpdate. Confirming a refine
 * first checks the gold balance through SceneGlobal. It then dispatches REFINE_CONFIRM on Event,
 * so an outside listener performs the refine and answers through CbRefineReply. The refine item,
 * the consumed items and their exp and money totals live in fields shared by every step, and
 * _inRefining blocks navigation until the reply and its animations finish.
 */
namespace Game.Gui.Panel
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Game.Core;
    using Game.Core.Gui.Panel;
    using Game.Core.Form;
    using Game.Core.Scene;
    using Game.Core.Event;
    using Game.Core.Extension;
    using Game.Common;
    using Game.Play;
    using Game.Play.Currency;
    using Game.Backpack;
    using Game.Backpack.Stash;
    using Game.Backpack.Refine;

    public sealed class PanelRefine : PanelBase
    {
        #region [Enum Declaration]
        //UI操作流程
        private enum RefineStep
        {
            /// <summary>
            /// When set through CurrentStep, None hides all three sub-panels, because
            /// OnCurrentStepUpdate matches no case for it and leaves every flag false.
            /// </summary>
            None = 0,
            SelectionRefine,
            Info,
            SelectionConsume,
            /// <summary>
            /// RequestRefine makes OnCurrentStepUpdate return early, so the info sub-panel stays
            /// visible while the confirmation and the request are pending.
            /// </summary>
            RequestRefine,
            ResultInfo
        }
        //UI动画播放组
        private enum TweenGroup
        {
            /// <summary>
            /// Init casts this value to the UIPlayTween's tweenGroup, so it must equal the group
            /// number set on the child tweens; group 0 is kept for tweens that always run.
            /// </summary>
            Enter = 1,
        }
        #endregion

        private const SysMsgID MSG_CONFIRM  = SysMsgID.RefineConfirm;
        private const SysMsgID MSG_ROLLBACK = SysMsgID.RefineRollback;

        [SerializeField] private UIButton backBtn;
        [SerializeField] private RFUISelection selection;
        [SerializeField] private RFUIInfo info;
        [SerializeField] private RFUIResultInfo resultInfo;
        [SerializeField] private BPUIEquipmentDetail detailBlock;

        /// <summary>
        /// Created lazily by the Event getter and dropped by UnInit.
        /// </summary>
        private EventDispatcher<PanelRefineEvent> _event;
        private Player _player;
        private SceneGlobal _sceneGlobal;
        private DesignTableManager _designTbls;

        /// <summary>
        /// Reads and writes normally go through CurrentStep so that a change refreshes the
        /// sub-panels; InitUI and UnInit write the field directly to reset it without a refresh.
        /// </summary>
        private RefineStep _currentStep;
        private VrItem _refineItem;
        /// <summary>
        /// Null until consume items are chosen, and reset to null whenever a new refine item is
        /// picked or a refine succeeds.
        /// </summary>
        private VrItem[] _consumeItems;
        private Dictionary<TweenGroup, UIPlayTween> _playTwns;
        /// <summary>
        /// Totals computed in OnSelectionSelectDone for the chosen consume items; _consumeMoney is
        /// the gold amount checked before refining and shown in the confirm message.
        /// </summary>
        private int _consumeExp;
        private int _consumeMoney;
        private bool _initDone;
        private bool _initSingletonEvent;
        /// <summary>
        /// True from the refine confirmation until the reply handling ends; while it is set, the
        /// back button, Esc, result touch and consume selection are ignored.
        /// </summary>
        private bool _inRefining;
        /// <summary>
        /// Set while a tween group plays, so Esc is ignored until the group's finish callback
        /// clears it.
        /// </summary>
        private bool _isTweenGroupPlaying;

        #region [Propertys]
        public EventDispatcher<PanelRefineEvent> Event
        {
            get
            {
                // Because the dispatcher is created lazily, the next access after UnInit sets it
                // to null yields a fresh dispatcher with no listeners.
                if (_event == null)
                {
                    _event = new EventDispatcher<PanelRefineEvent>();
                }
                return _event;
            }
            set
            {
                _event = value;
            }
        }

        /// <summary>
        /// Dependencies are write-only and assigned from outside. Without a SceneGlobal the panel
        /// skips balance checks and confirm messages, runs requests directly and never registers
        /// for Esc.
        /// </summary>
        public Player Player
        {
            set { _player = value; }
        }

        public SceneGlobal SceneGlobal
        {
            set { _sceneGlobal = value; }
        }

        public DesignTableManager DesignTbls
        {
            set { _designTbls = value; }
        }

        private RefineStep CurrentStep
        {
            get { return _currentStep; }
            set
            {
                // Only a real change triggers the refresh, so assigning the current step again
                // does not rebind its sub-panel.
                if (_currentStep != value)
                {
                    _currentStep = value;
                    OnCurrentStepUpdate();
                }
            }
        }
        #endregion
        
        #region [PanelBase Implements]
        protected override void OnPanelAwake()
        {
        }

        protected override void OnPanelStart()
        {
        }

        protected override void OnPanelUpdate()
        {
        }

        protected override void OnPanelEnable()
        {
            // Init runs once, but InitUI runs on every enable, so each opening clears the
            // selection and replays the enter tween.
            if (!_initDone)
            {
                Init();
            }
            InitUI();
            InitSingletonEvent();
        }

        protected override void OnPanelDisable()
        {
            // Assigning None through the property hides all three sub-panels.
            CurrentStep = RefineStep.None;
        }

        protected override void OnPanelDestroy()
        {
            UnInit();
        }

        protected override void OnParentSetted()
        {
            // Reruns the enable logic so that the Esc listener can register once a SceneGlobal is
            // present; Init is skipped if it has already run.
            OnPanelEnable();
        }
        #endregion

        private void Init()
        {
            if (_initDone)
            {
                return;
            }
            _initDone = true;

            //禁用面板中所有UITween动画组件, 由代码逻辑触发相应动画播放
            UITweener[] twns = GetComponentsInChildren<UITweener>(true);
            for (int i = 0; i < twns.Length; i++)
            {
                UITweener twn = twns[i];
                if (twn.tweenGroup == 0)
                {
                    //tweenGroup == 0 表示标签为"Always"的动画组, 该组动画不受组触发操作影响, 始终触发
                    continue;
                }
                // Disabled tweens start only when the matching group is played through its
                // UIPlayTween.
                twn.enabled = false;
            }

            //当前面板中各种操作触发动画的UIPlayTween组件
            _playTwns = new Dictionary<TweenGroup, UIPlayTween>();
            // One UIPlayTween per TweenGroup is added to this panel's object. It drives every
            // child tween whose group number equals the enum value and restarts them from the
            // beginning on each play.
            _playTwns.Add(TweenGroup.Enter, gameObject.AddComponent<UIPlayTween>());
            foreach (TweenGroup key in _playTwns.Keys)
            {
                UIPlayTween playTwn = _playTwns[key];
                playTwn.tweenTarget = gameObject;
                playTwn.includeChildren = true;
                playTwn.tweenGroup = (int)key;
                playTwn.resetOnPlay = true;
            }

            //选中界面长按装备显示装备属性详情界面事件
            selection.Event.AddListener(RFUISelectionEvent.ITEM_LONG_PRESS, ItemLongPress);
            
            //装备强化信息界面长按装备显示装备属性详情界面事件
            info.Event.AddListener(RFUIInfoEvent.ITEM_LONG_PRESS, ItemLongPress);

            //"退出"按钮
            backBtn.gameObject.GetAddComponent<UIEventListener>().onClick = OnBackBtnClick;

            //监听子界面操作事件
            SetEventListener(true);
        }

        private void InitSingletonEvent()
        {
            if (_initSingletonEvent)
            {
                return;
            }
            // Without a SceneGlobal the flag stays false, so a later enable or OnParentSetted call
            // retries the registration.
            if (_sceneGlobal == null)
            {
                return;
            }
            _initSingletonEvent = true;

            //监听Esc按键事件
            _sceneGlobal.Event.AddListener(17, OnSceneGlobalKeyEscDown);
        }

        private void UnInit()
        {
            // Refine state and tween players are reset only if Init ran; clearing _initDone lets
            // Init run again on a later enable.
            if (_initDone)
            {
                _currentStep = RefineStep.None;
                _refineItem = null;
                _consumeItems = null;
                _playTwns.Clear();
                _playTwns = null;
                _consumeExp = 0;
                _consumeMoney = 0;
                _inRefining = false;
                _initDone = false;

                selection.Event.RemoveListener(2, ItemLongPress);
                info.Event.RemoveListener(3, ItemLongPress);
            }

            if (_initSingletonEvent && _sceneGlobal != null)
            {
                _sceneGlobal.Event.RemoveListener(17, OnSceneGlobalKeyEscDown);
            }

            // Clearing Event drops every outside listener, and the lazy getter creates an empty
            // dispatcher on the next access.
            Event = null;
            Player = null;
            _sceneGlobal = null;
        }

        /// <summary>
        /// 监听子界面中各种操作产生的事件
        /// </summary>
        /// <param name="listen">
        /// true :监听
        /// false:取消监听
        /// </param>
        private void SetEventListener(bool listen)
        {
            //信息(强化前后对比)界面函数绑定
            Action<int, Action<RFUIInfoEvent>> handle_info = info.Event.AddListener;
            // Adding and removing share the same event-id/handler pairs by swapping the delegate,
            // so the pairs are written only once.
            if (!listen)
            {
                handle_info = info.Event.RemoveListener;
            }
            handle_info(1, OnInfoRequestConfirm);
            handle_info(2, OnInfoRequestSelection);

            //选择界面函数绑定
            Action<int, Action<RFUISelectionEvent>> handle_slct = selection.Event.AddListener;
            if (!listen)
            {
                handle_slct = selection.Event.RemoveListener;
            }
            handle_slct(1, OnSelectionSelectDone);

            //结果信息界面函数绑定
            Action<int, Action<RFUIResultInfoEvent>> handle_result = resultInfo.Event.AddListener;
            if (!listen)
            {
                handle_result = resultInfo.Event.RemoveListener;
            }
            handle_result(1, OnResultInfoTouch);
        }

        private void InitUI()
        {
            _refineItem = null;
            _consumeItems = null;
            _consumeExp = 0;
            _consumeMoney = 0;

            info.gameObject.SetActive(false);
            selection.gameObject.SetActive(false);
            resultInfo.gameObject.SetActive(false);
            // Writing the field directly avoids a refresh. It also makes sure the later assignment
            // to SelectionRefine counts as a change, even if the previous session ended on that
            // step.
            _currentStep = RefineStep.None;

            // The first step appears only after the enter tween group finishes.
            PlayTweenGroup(TweenGroup.Enter, true, delegate
            {
                CurrentStep = RefineStep.SelectionRefine;
            });
        }

        private void OnCurrentStepUpdate()
        {
            bool infoActive = false;
            bool selectionActive = false;
            bool resultActive = false;
            // Binding is deferred until after the activation calls below, so each sub-panel gets
            // its data only once it is active.
            Action fnUpdate = null;
            switch (CurrentStep)
            {
                case RefineStep.SelectionRefine:
                    {
                        fnUpdate = () =>
                        {
                            selection.Player = _player;
                            selection.DataSource = GetSelectionRefineItemInfos();
                            // The chosen refine item, if there is one, is passed as the
                            // preselected uid; with no item, null is passed.
                            selection.DataBind(RFUISelection.SelectionType.Refine, GetItemUids(_refineItem), 0, 0);
                        };

                        selectionActive = true;
                    }
                    break;
                case RefineStep.Info:
                    {
                        fnUpdate = () =>
                        {
                            info.Player = _player;
                            info.DataBind(_refineItem, _consumeItems, _consumeExp, _consumeMoney);
                        };

                        infoActive = true;
                    }
                    break;
                case RefineStep.SelectionConsume:
                    {
                        fnUpdate = () =>
                        {
                            selection.Player = _player;
                            selection.DataSource = GetSelectionConsumeItemInfos();
                            selection.SetRefineItem(_refineItem);
                            selection.DataBind(RFUISelection.SelectionType.Consume, GetItemUids(_consumeItems), _consumeExp, _consumeMoney);
                        };

                        selectionActive = true;
                    }
                    break;
                case RefineStep.RequestRefine:
                    {
                    }
                    // Returns before the activation calls, which keeps the current sub-panel
                    // visible during the confirmation and the request.
                    return;
                case RefineStep.ResultInfo:
                    {
                        // This step only activates the sub-panel; CbRefineReply binds its data
                        // right after changing the step.
                        resultInfo.DesignTbls = _designTbls;

                        resultActive = true;
                    }
                    break;
            }

            info.gameObject.SetActive(infoActive);
            selection.gameObject.SetActive(selectionActive);
            resultInfo.gameObject.SetActive(resultActive);

            if (fnUpdate != null)
            {
                fnUpdate();
            }
        }

        /// <summary>
        /// Returns null for no item, while the array overload returns an empty array for null
        /// input.
        /// </summary>
        private string[] GetItemUids(VrItem item)
        {
            if (item != null)
            {
                return new string[] { item.uid };
            }
            return null;
        }

        private string[] GetItemUids(VrItem[] items)
        {
            List<string> result = new List<string>();
            if (items != null)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    result.Add(items[i].uid);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Keeps the player's equipment whose design data marks it as Equipment. Returns null when
        /// there is no player or no list; otherwise returns a new collection, which may be empty.
        /// </summary>
        private BPItemInfos GetSelectionRefineItemInfos()
        {
            BPItemInfos source = null;
            List<VrItem> list = new List<VrItem>();
            if (_player != null)
            {
                source = _player.PlayerBackpack.GetEquipmentList();
            }
            if (source == null)
            {
                return null;
            }
            for (int i = 0; i < source.Length; i++)
            {
                VrItem item = source[i];
                if(item.itemDesignData.itemCase != (int)ItemCase.Equipment)
                {
                    continue;
                }
                list.Add(item);
            }
            return new BPItemInfos(list.ToArray());
        }

        /// <summary>
        /// Builds the consume candidates: equipment that reports itself refine-consumable, minus
        /// the item being refined (matched by uid) so that the item cannot consume itself.
        /// </summary>
        private BPItemInfos GetSelectionConsumeItemInfos()
        {
            BPItemInfos source = null;
            List<VrItem> list = new List<VrItem>();
            if (_player != null)
            {
                source = _player.PlayerBackpack.GetEquipmentList();
            }
            if (source == null)
            {
                return null;
            }
            for (int i = 0; i < source.Length; i++)
            {
                VrItem item = source[i];
                if(!item.RefineConsumable())
                {
                    continue;
                }
                if(_refineItem != null)
                {
                    if(item.uid == _refineItem.uid)
                    {
                        continue;
                    }
                }
                list.Add(item);
            }
            return new BPItemInfos(list.ToArray());
        }

        /// <summary>
        /// With no cancel callback an info message with only the confirm callback is shown,
        /// otherwise a notice message that takes both; nothing is shown without a SceneGlobal.
        /// </summary>
        private void ShowSysMsg(SysMsgID contentID, Action confirmCb, Action cancelCb, params object[] contentArgs)
        {
            if (_sceneGlobal == null)
            {
                return;
            }
            if (cancelCb == null)
            {
                _sceneGlobal.ShowInfoMsg(contentID, confirmCb, contentArgs);
            }
            else
            {
                _sceneGlobal.ShowNoticeMsg(contentID, confirmCb, cancelCb, contentArgs);
            }
        }

        private void ShowPaymentMsg(Action confirmCb, Action cancelCb)
        {
            if (_sceneGlobal == null)
            {
                return;
            }
        }

        private void PlayTweenGroup(TweenGroup tweenGroup, bool forward, Action cb)
        {
            if (!_playTwns.ContainsKey(tweenGroup))
            {
                TitanUtil.Log.Warn("No 'UIPlayTween' component to play tween group {0}", tweenGroup);
                return;
            }
            UIPlayTween tween = _playTwns[tweenGroup];
            // The finish handler is added as one-shot, so it fires once for this play; it runs the
            // caller's callback and then clears _isTweenGroupPlaying.
            EventDelegate.Add(tween.onFinished, delegate
            {
                if (cb != null)
                {
                    cb();
                }
                _isTweenGroupPlaying = false;
            }, true);
            // The flag is set before Play so that Esc stays ignored for the whole animation.
            _isTweenGroupPlaying = true;
            tween.Play(forward);
        }

        private void CbRefineDone()
        {
            // Ends the refining state without changing the step; it runs when the result animation
            // finishes.
            _inRefining = false;
        }

        /// <summary>
        /// Aborts or cancels a refine: it clears the refining state and returns to Info, whose
        /// refresh rebinds the info view from the current fields.
        /// </summary>
        private void CbRefineBreak()
        {
            _inRefining = false;
            CurrentStep = RefineStep.Info;
        }

        private void CbRefineRollbackReply(VrItem item)
        {
            // The item returned by the rollback request becomes the refine item before the view
            // goes back to Info.
            _refineItem = item;
            CbRefineBreak();
        }

        /// <summary>
        /// Returns the rollback action instead of running it, so that the action can serve as a
        /// message box's confirm callback. If the balance for currType and currAmount is short, the
        /// rollback message is shown again with a fresh copy of this action as confirm and
        /// CbRefineDone as cancel; otherwise REFINE_ROLLBACK is dispatched with the current refine
        /// item.
        /// </summary>
        private Action CbRefineRollback(CurrencyType currType, int currAmount)
        {
            Action fnExcute = () =>
            {
                PanelRefineEvent.RefineRollback data = new PanelRefineEvent.RefineRollback();
                data.item = _refineItem;
                data.cb = CbRefineRollbackReply;
                Event.Dispatch(PanelRefineEvent.REFINE_ROLLBACK, new PanelRefineEvent(data));
            };
            return () =>
            {
                if (_sceneGlobal == null)
                {
                    fnExcute();
                }
                else
                {
                    Action<bool, object[]> fnCheck = (enough, args) =>
                    {
                        if (!enough)
                        {
                            ShowSysMsg(SysMsgID.RefineRollback, CbRefineRollback(currType, currAmount), CbRefineDone, currAmount);
                        }
                        else
                        {
                            fnExcute();
                        }
                    };
                    _sceneGlobal.Currency.EnsureBalance(currType, currAmount, fnCheck);
                }
            };
        }

        private void CbRefineReply(RefineResult result, VrItem oldItem, VrItem newItem)
        {
            Action cbResultInfoAnimation = () =>
            {
                CbRefineDone();
            };
            Action fnRefineDone = () =>
            {
                // On success the new item becomes the refine item and the consume selection and
                // totals reset, so the next refine starts with no consumables.
                _refineItem = newItem;
                _consumeItems = null;
                _consumeExp = 0;
                _consumeMoney = 0;
                CurrentStep = RefineStep.ResultInfo;

                resultInfo.DataBind(result, oldItem, newItem);
                resultInfo.PlayAnimaion(cbResultInfoAnimation);
            };
            // A None result skips the result screen, goes straight back to Info and ends the
            // refining state.
            if (result == RefineResult.None)
            {
                CbRefineBreak();
            }
            else
            {
                // The info animation plays first, and the result step and its animation follow in
                // its callback; _inRefining is cleared only when the result animation ends.
                info.PlayAnimaion(fnRefineDone);
            }
        }

        /// <summary>
        /// Checks that the player holds _consumeMoney gold before dispatching REFINE_CONFIRM; an
        /// outside listener performs the refine and calls CbRefineReply. On a shortfall the
        /// not-enough message is shown with CbRefineBreak as its callback, which returns to Info.
        /// </summary>
        private void CbInfoRequestConfirmOK()
        {
            Action fnExcute = () =>
            {
                PanelRefineEvent.RefineConfirm data = new PanelRefineEvent.RefineConfirm();
                data.item = _refineItem;
                data.consumeItems = _consumeItems;
                data.cb = CbRefineReply;
                Event.Dispatch(PanelRefineEvent.REFINE_CONFIRM, new PanelRefineEvent(data));
            };
            if (_sceneGlobal == null)
            {
                fnExcute();
                return;
            }
            Action<bool, object[]> fnCheck = (enough, args) =>
            {
                if (!enough)
                {
                    _sceneGlobal.Currency.ShowNotEnoughMsg(CurrencyType.Gold, CbRefineBreak);
                }
                else
                {
                    fnExcute();
                }
            };
            _sceneGlobal.Currency.EnsureBalance(CurrencyType.Gold, _consumeMoney, fnCheck);
        }

        private void OnBackBtnClick(GameObject go)
        {
            if (_inRefining)
            {
                return;
            }
            // Back moves one step up the flow. Info goes to SelectionRefine, SelectionConsume and
            // ResultInfo go to Info, and SelectionRefine asks listeners to switch to the backpack;
            // None and RequestRefine do nothing.
            switch(CurrentStep)
            {
                case RefineStep.SelectionRefine:
                    {
                        Event.Dispatch(PanelRefineEvent.SWITCH_BACKPACK, new PanelRefineEvent(null));
                    }
                    break;
                case RefineStep.Info:
                    {
                        CurrentStep = RefineStep.SelectionRefine;
                    }
                    break;
                case RefineStep.SelectionConsume:
                    {
                        CurrentStep = RefineStep.Info;
                    }
                    break;
                case RefineStep.ResultInfo:
                    {
                        CurrentStep = RefineStep.Info;
                    }
                    break;
            }
        }

        private void OnInfoRequestConfirm(RFUIInfoEvent evt)
        {
            // Prevents a second confirm while one is pending.
            if (CurrentStep == RefineStep.RequestRefine)
            {
                return;
            }
            // The step and flag are set before the message opens, so back, Esc and further
            // confirms are blocked while it is up; cancelling calls CbRefineBreak.
            CurrentStep = RefineStep.RequestRefine;
            _inRefining = true;
            if (_sceneGlobal == null)
            {
                CbInfoRequestConfirmOK();
                return;
            }
            ShowSysMsg(MSG_CONFIRM, CbInfoRequestConfirmOK, CbRefineBreak, _consumeMoney);
        }

        private void OnInfoRequestSelection(RFUIInfoEvent evt)
        {
            if(_inRefining)
            {
                return;
            }
            CurrentStep = RefineStep.SelectionConsume;
        }

        /// <summary>
        /// Resolves the selected uids against the list's current data source and skips uids it
        /// cannot find. A Refine selection keeps the first found item as the refine item, or the
        /// previous one if none was found, and clears consume data. A Consume selection replaces
        /// the consume items and totals. Either way the view then moves to Info.
        /// </summary>
        private void OnSelectionSelectDone(RFUISelectionEvent evt)
        {
            List<VrItem> items = new List<VrItem>();
            int exp = 0;
            int money = 0;
            BPItemInfos source = selection.DataSource;
            if (source != null)
            {
                for (int i = 0; i < evt.selectedItems.Length; i++)
                {
                    VrItem item = source.GetItemByUid(evt.selectedItems[i]);
                    if (item == null)
                    {
                        continue;
                    }
                    items.Add(item);
                    // Exp adds up each consumable's own refineConsumeExp.
                    exp += item.refineConsumeExp;
                    if (_refineItem != null)
                    {
                        // Money adds the refine item's refineConsumeMoney once per consumed item,
                        // so three consumables with a refine cost of 100 give 300.
                        money += _refineItem.refineConsumeMoney;
                    }
                }
            }
            if(evt.selectionType == RFUISelection.SelectionType.Refine)
            {
                if (items.Count > 0)
                {
                    _refineItem = items[0];
                }
                _consumeItems = null;
                _consumeExp = 0;
                _consumeMoney = 0;
            }
            else
            {
                _consumeItems = items.ToArray();
                _consumeExp = exp;
                _consumeMoney = money;
            }
            CurrentStep = RefineStep.Info;
        }

        /// <summary>
        /// 显示装备属性详情界面
        /// </summary>
        private void ItemLongPress(RFUISelectionEvent evt)
        {
            // Long presses without an item are ignored; the detail view opens with its trash and
            // lock buttons hidden.
            if (evt.sourceItem == null)
            {
                return;
            }

            detailBlock.Show(evt.sourceItem);
            detailBlock.HideTrashBtn();
            detailBlock.HideLockBtn();
        }

        /// <summary>
        /// 显示装备属性详情界面
        /// </summary>
        private void ItemLongPress(RFUIInfoEvent evt)
        {
            // Same handling as the selection overload, for long presses in the info view.
            if (evt.sourceItem == null)
            {
                return;
            }

            detailBlock.Show(evt.sourceItem);
            detailBlock.HideTrashBtn();
            detailBlock.HideLockBtn();
        }

        private void OnResultInfoTouch(RFUIResultInfoEvent evt)
        {
            // Touching the result view returns to Info only after the result animation has cleared
            // _inRefining.
            if (_inRefining)
            {
                return;
            }
            CurrentStep = RefineStep.Info;
        }

        private void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
        {
            // The listener stays registered while the panel is hidden, so an inactive panel has to
            // ignore Esc itself.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            if (_inRefining)
            {
                return;
            }
            if (_isTweenGroupPlaying)
            {
                return;
            }
            // Key input is locked only while the back action runs; a null GameObject is passed
            // because OnBackBtnClick does not use it.
            _sceneGlobal.InputKey.Lock = true;
            OnBackBtnClick(null);
            _sceneGlobal.InputKey.Lock = false;
        }
    }
}
