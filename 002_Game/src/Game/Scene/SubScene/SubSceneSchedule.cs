/*
 * Runs the schedule sub-scene, where the player lays out a multi-day schedule and confirms it.
 * When the scene is enabled or preloaded it loads the schedule panel under a center anchor, and
 * OnPanelLoaded then wires the panel's click events and fills the panel from player, currency,
 * backpack and design-table data. The Home, gem and gold buttons dispatch the next sub-scene name
 * and play the leaving tween, and IsDone is set only when that tween reports finished. Confirming
 * first checks quota, gold, gem and item costs and offers to trim the schedule or fill empty days
 * with sleep, then hands the result to PlayerSchedule. Quota and item purchases share _gemCost and
 * _scheduleItemId between a prompt and its confirm callback, then poll their RPC in a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Form;
using Game.Core.Scene;
using Game.Core.Gui.Panel;
using Game.Common;
using Game.Schedule;
using Game.Form.Table;
using Game.Form.Row;
using Game.Play;
using Game.Play.Currency;
using Game.Play.Schedule;
using Game.Gui.Panel;

namespace Game.Scene.SubScene
{
    /// <summary>
    /// A scene controller that owns the schedule panel while this sub-scene is active and reports
    /// its chosen exit through Event.
    /// </summary>
    public class SubSceneSchedule : SceneBase
    {
        /// <summary>
        /// Parent transform that the schedule panel is loaded under, both on preload and on enable.
        /// </summary>
        [SerializeField]
        private Transform _centerAnchor;
        /// <summary>
        /// Set only in OnPanelLoaded and cleared on destroy, so handlers that can fire before the
        /// panel exists check it for null first.
        /// </summary>
        private PanelSchedule _panelSchedule;
        /// <summary>
        /// A new instance is created and given to the panel each time the panel data is filled.
        /// </summary>
        private ScheduleData _scheduleData;
        /// <summary>
        /// The schedule being confirmed, taken from the OK click or re-read from the panel after
        /// empty days are filled; ChangeSchedule and SendSchedule both read it.
        /// </summary>
        private ScheduleItem[] _schedule;
        /// <summary>
        /// Holds the cost shown in the most recent quota or item prompt, so the confirm callback
        /// charges exactly the amount that prompt displayed.
        /// </summary>
        private int _gemCost;
        /// <summary>
        /// Written by a toggle click (before a purchase prompt) or by the OK click (from the toggle
        /// state), and read later by BuyScheduleItem and SendSchedule.
        /// </summary>
        private int _scheduleItemId;
        /// <summary>
        /// Listeners receive SET_NEXT_SUBSCENE with the name of the sub-scene to open once this one
        /// reports done.
        /// </summary>
        public EventDispatcher<SubSceneScheduleEvent> Event
        {
            get;
            private set;
        }
        protected override void OnSceneAwake()
        {
            // Created at awake so it exists before any click handler dispatches through it.
            Event = new EventDispatcher<SubSceneScheduleEvent>();
            SceneName = "schedule";
        }

        protected override void OnSceneStart()
        {
        }

        protected override void OnSceneUpdate()
        {
        }

        protected override void OnSceneEnabled()
        {
            // Loads the panel if needed and switches to it, and OnPanelLoaded finishes the setup
            // once it is ready.
            SingletonBase<PanelManager>.Instance.LoadPanelAndSwitch("panel_schedule", _centerAnchor, OnPanelLoaded);
            SingletonBase<SceneGlobal>.Instance.Event.AddListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
            
            PlayerSchedule playerSchedule = SingletonBase<Player>.Instance.PlayerSchedule;
            // The HasListener guards keep repeated enables from registering the same handler
            // twice.
            if (!playerSchedule.Event.HasListener(ScheduleEvent.BUY_ITEM_SUCCESS, BuyItemSuccess))
            {
                playerSchedule.Event.AddListener(ScheduleEvent.BUY_ITEM_SUCCESS, BuyItemSuccess);   //購買成功事件

            }
            if (!playerSchedule.Event.HasListener(ScheduleEvent.JOB_SCHEDULE_CHANGE, JobChange))
            {
                playerSchedule.Event.AddListener(ScheduleEvent.JOB_SCHEDULE_CHANGE, JobChange);
            }
            

            PlayerCurrency playerCurrency = SingletonBase<Player>.Instance.PlayerCurrency;
            if (!playerCurrency.Event.HasListener(CurrencyEventType.BALANCE_CHANGED, SetCurrency))
                playerCurrency.Event.AddListener(CurrencyEventType.BALANCE_CHANGED, SetCurrency);
        }

        protected override void OnSceneDisabled()
        {
            // The panel may not have finished loading when the scene is disabled, so its listeners
            // are removed and it is hidden only if it exists.
            if (_panelSchedule)
            {
                _panelSchedule.Event.RemoveListener(PanelScheduleEventType.HOME_ON_CLICK, HomeOnClick);
                _panelSchedule.Event.RemoveListener(PanelScheduleEventType.OK_ON_CLICK, OkButtonOnClick);
                _panelSchedule.Event.RemoveListener(PanelScheduleEventType.PLUS_GEM_ON_CLICK, PlusGemOnClick);
                _panelSchedule.Event.RemoveListener(PanelScheduleEventType.PLUS_GOLD_ON_CLICK, PlusGoldOnClick);
                _panelSchedule.gameObject.SetActive(false);
            }
            SingletonBase<SceneGlobal>.Instance.Event.RemoveListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
            SingletonBase<Player>.Instance.PlayerSchedule.Event.RemoveListener(ScheduleEvent.BUY_ITEM_SUCCESS, BuyItemSuccess);
            SingletonBase<Player>.Instance.PlayerSchedule.Event.RemoveListener(ScheduleEvent.JOB_SCHEDULE_CHANGE, JobChange);
            SingletonBase<Player>.Instance.PlayerCurrency.Event.RemoveListener(CurrencyEventType.BALANCE_CHANGED, SetCurrency);
        }

        protected override void OnSceneDestroy()
        {
            // During shutdown the references are left as they are and only the normal teardown is
            // skipped.
            if (GameRuntime.IsShuttingDown)
            {
                    return;
            }
            _panelSchedule = null;
            Event = null;
        }

         protected override void OnSceneSwitched()
        {
        }

        protected override void OnScenePreload()
        {
            // Preloading uses the same OnPanelLoaded callback as the enable path, so the panel is
            // wired and filled whichever path loads it first.
            SingletonBase<PanelManager>.Instance.LoadPanel("panel_schedule", _centerAnchor, OnPanelLoaded);
        }
        

        private void PlayTweenFinished(PanelScheduleEvent e)
        {
            
            // Only the end of the leaving tween completes the scene; the entering tween's finish
            // is ignored. It also releases the input lock that the Escape handler sets.
            if ((PanelScheduleTweenGroup)e.Value == PanelScheduleTweenGroup.Leaving)
            {
                IsDone = true;
                if (SingletonBase<SceneGlobal>.Instance.InputKey.Lock)
                    SingletonBase<SceneGlobal>.Instance.InputKey.Lock = false;
            }
        }

        private void HomeOnClick(PanelScheduleEvent e)
        {
            // The next sub-scene is announced before the leaving tween starts, so the target is
            // known by the time PlayTweenFinished sets IsDone.
            Event.Dispatch(SubSceneScheduleEventType.SET_NEXT_SUBSCENE, new SubSceneScheduleEvent("start_menu"));
            _panelSchedule.PlayTweenGroup(PanelScheduleTweenGroup.Leaving, true);
        }

        private void PlusGemOnClick(PanelScheduleEvent e)
        {
            Event.Dispatch(SubSceneScheduleEventType.SET_NEXT_SUBSCENE, new SubSceneScheduleEvent("billing"));
            _panelSchedule.PlayTweenGroup(PanelScheduleTweenGroup.Leaving, true);
        }

        private void PlusGoldOnClick(PanelScheduleEvent e)
        {
            
            // Prepares the store to open before switching to the mall sub-scene.
            SingletonBase<Player>.Instance.PlayerShop.SetNextOpenStore();
            Event.Dispatch(SubSceneScheduleEventType.SET_NEXT_SUBSCENE, new SubSceneScheduleEvent("mall"));
            _panelSchedule.PlayTweenGroup(PanelScheduleTweenGroup.Leaving, true);
        }
        

        private void OkButtonOnClick(PanelScheduleEvent e)
        {

            // The panel sends the schedule as a ScheduleItem array; the `as` cast leaves null for
            // any other value.
            _schedule = e.Value as ScheduleItem[];
            // When quotas are enabled and none remain, a quota purchase is offered instead. The
            // price is cost row 8 plus AddQuotaTimes times row 9, capped at row 10. For example,
            // amounts 10, 5 and 20 with 3 prior purchases give 10 + 15 = 25, which is capped to
            // 20.
            if (SingletonBase<Player>.Instance.PlayerSchedule.EnableQuota && SingletonBase<Player>.Instance.PlayerSchedule.ScheduleQuota <= 0)
            {
                int times = SingletonBase<Player>.Instance.PlayerSchedule.AddQuotaTimes;
                SystemCostDesignTable designTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SystemCostDesignTable>();
                SystemCostDesignData designData1 = designTable.GetDesignData(8);
                SystemCostDesignData designData2 = designTable.GetDesignData(9);
                SystemCostDesignData designData3 = designTable.GetDesignData(10);
                int gemCost = designData1.amount + times * designData2.amount;
                _gemCost = gemCost > designData3.amount ? designData3.amount : gemCost;
                // Confirming the notice runs AddQuota, which charges the _gemCost shown here.
                SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(SysMsgID.ScheduleQuotaNotEnough, AddQuota, null, _gemCost.ToString());
                return;
            }

            int moneyCost = 0;
            int gemItemCost = 0;
            Dictionary<int, int> itemNumCost = new Dictionary<int, int>();
            // Toggle 0 selects the premium item and toggle 1 the advance item; if neither is on,
            // no item is used.
            if (_panelSchedule.GetScheduleToggle(0))
                _scheduleItemId = Code.ScheduleItemId.Premium;
            else if (_panelSchedule.GetScheduleToggle(1))
                _scheduleItemId = Code.ScheduleItemId.Advance;
            else _scheduleItemId = Code.ScheduleItemId.None;

            // Gold is summed over every entry. Entries whose item id is the Money id add their
            // item cost to the gem total, and every other non-None id is totalled per item. For
            // example, two entries using item 5 at costs 1 and 2 give itemNumCost[5] = 3.
            for (int i = 0; i < _schedule.Length; i++)
            {
                moneyCost += _schedule[i].moneyCost;
                int id = _schedule[i].itemId;
                if (id == Code.ScheduleItemId.Money)
                    gemItemCost += _schedule[i].itemCost;
                else if (id != Code.ScheduleItemId.None)
                {
                    if (itemNumCost.ContainsKey(_schedule[i].itemId))
                        itemNumCost[_schedule[i].itemId] += _schedule[i].itemCost;
                    else
                        itemNumCost.Add(_schedule[i].itemId, _schedule[i].itemCost);
                }
            }
            // Each affordability failure below offers ChangeSchedule, which replaces unaffordable
            // days with sleep.
            if (moneyCost > SingletonBase<Player>.Instance.PlayerCurrency.Balance(CurrencyType.Gold))
            {
                SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(SysMsgID.ScheduleChange, ChangeSchedule);
                return;
            }

            if (gemItemCost > SingletonBase<Player>.Instance.PlayerCurrency.Balance(CurrencyType.Gem))
            {
                SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(SysMsgID.ScheduleChange, ChangeSchedule);
                return;
            }

            // A single item short of its summed cost is enough to stop the confirmation.
            foreach (int id in itemNumCost.Keys)
            {
                if (itemNumCost[id] > SingletonBase<Player>.Instance.PlayerBackpack.GetItemCount(id))
                {
                    SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(SysMsgID.ScheduleChange, ChangeSchedule);
                    return;
                }
            }

            // Empty days are checked only after all costs pass, and confirming the notice fills
            // them with sleep and sends the schedule.
            if (_panelSchedule.HasEmptySchedule())
            {
                SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(SysMsgID.ScheduleNotAssignMsg, SetEmptyScheduleSleep);
                return;
            }
            // The schedule is sent without gems, using whichever item the toggles selected.
            SendSchedule(false, _scheduleItemId);
        }


        #region ScheduleToggle
        /// <summary>
        /// Index 0 is the premium item and 1 the advance item. A prompt appears only when the
        /// backpack holds none of that item. Confirming buys it through BuyScheduleItem, and
        /// cancelling turns both toggles off.
        /// </summary>
        private void ScheduleToggleOnClick(PanelScheduleEvent e)
        {
            int value = (int)e.Value;
            int num;
            var systemCostTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SystemCostDesignTable>();
            var itemTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
            if (value == 0)
            {
                num = SingletonBase<Player>.Instance.PlayerBackpack.GetItemCount(Code.ScheduleItemId.Premium);
                if(num <= 0)
                {
                    // Cost row 6 supplies both the price (amount) and the item id (type) used to
                    // look up the name shown in the prompt.
                    int designTableId = 6;
                    _scheduleItemId = Code.ScheduleItemId.Premium;           
                    _gemCost = systemCostTable.GetDesignData(designTableId).amount;
                    int itemId = systemCostTable.GetDesignData(designTableId).type;
                    string itemName = itemTable.GetDesignData(itemId).name;
                    SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(SysMsgID.AdvancedScheduleMsgNew,
                        BuyScheduleItem, DisableScheduleToggle,
                       _gemCost, itemName);
                }
            }

            else if (value == 1)
            {
                num = SingletonBase<Player>.Instance.PlayerBackpack.GetItemCount(Code.ScheduleItemId.Advance);
                if (num <= 0)
                {
                    // Row 7 plays the same role for the advance item that row 6 plays for the
                    // premium item.
                    int designTableId = 7;
                    _scheduleItemId = Code.ScheduleItemId.Advance;
                    _gemCost = systemCostTable.GetDesignData(designTableId).amount;
                    int itemId = systemCostTable.GetDesignData(designTableId).type;
                    string itemName = itemTable.GetDesignData(itemId).name;
                    SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(SysMsgID.PremiumScheduleMsgNew,
                        BuyScheduleItem, DisableScheduleToggle,
                       _gemCost, itemName);
                }
            }   
        }
        #endregion
            #region Event Listener

        /// <summary>
        /// Escape is ignored during the tutorial, while the scene is inactive, or while a panel
        /// tween is running. Otherwise it locks key input and acts like Home, and PlayTweenFinished
        /// unlocks it after the leaving tween.
        /// </summary>
        private void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
        {
            if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
                return;
            if (!gameObject.activeInHierarchy)
                return;

            if (_panelSchedule.isTweenPlaying)
                return;
            
            SingletonBase<SceneGlobal>.Instance.InputKey.Lock = true;
            HomeOnClick(null);
        }

        /// <summary>
        /// After a schedule item is bought, turns on the toggle for that item and refreshes both
        /// item counts on the panel.
        /// </summary>
        private void BuyItemSuccess(ScheduleEvent e)
        {
            if (_panelSchedule == null)
                return;
            // intArg carries the id of the bought item.
            int scheduleItemId = e.intArg;
            if(scheduleItemId == Code.ScheduleItemId.Premium)
            {
                _panelSchedule.SetScheduleToggle(0, true);
            }
            else if(scheduleItemId == Code.ScheduleItemId.Advance)
            {
                _panelSchedule.SetScheduleToggle(1, true);
            }
            int premiumItemCount = SingletonBase<Player>.Instance.PlayerBackpack.GetItemCount(Code.ScheduleItemId.Premium);
            int advanceItemCount = SingletonBase<Player>.Instance.PlayerBackpack.GetItemCount(Code.ScheduleItemId.Advance);
            _panelSchedule.SetScheduleItemNum(premiumItemCount, advanceItemCount);
        }

        private void JobChange(ScheduleEvent e)
        {
        }

        /// <summary>
        /// Any balance change refreshes both the gem and gold figures, whatever currency changed.
        /// </summary>
        private void SetCurrency(CurrencyEvent e)
        {
            if (_panelSchedule == null)
                return;
            _panelSchedule.SetMoney(SingletonBase<Player>.Instance.PlayerCurrency.Balance(CurrencyType.Gem),
            SingletonBase<Player>.Instance.PlayerCurrency.Balance(CurrencyType.Gold));
        }

        #endregion
        #region OnPanel Loaded
        /// <summary>
        /// Runs for both the preload and the enable load. The HasListener guards stop a second load
        /// from adding duplicate handlers. Setting Progress to 1 marks loading as finished.
        /// </summary>
        private void OnPanelLoaded(string panelName, GameObject panelGo, PanelException exception, params object[] args)
        {
            switch (panelName)
            {
                case "panel_schedule":
                    _panelSchedule = SingletonBase<PanelManager>.Instance.GetPanel<PanelSchedule>("panel_schedule");
                    // The tutorial flag is set before the entering tween starts.
                    _panelSchedule.showTutorial = SingletonBase<SceneGlobal>.Instance.IsInTutorial();
                    _panelSchedule.PlayTweenGroup(PanelScheduleTweenGroup.Entering, true);
                    if (!_panelSchedule.Event.HasListener(PanelScheduleEventType.HOME_ON_CLICK, HomeOnClick))
                        _panelSchedule.Event.AddListener(PanelScheduleEventType.HOME_ON_CLICK, HomeOnClick);
                    if (!_panelSchedule.Event.HasListener(PanelScheduleEventType.OK_ON_CLICK, OkButtonOnClick))
                        _panelSchedule.Event.AddListener(PanelScheduleEventType.OK_ON_CLICK, OkButtonOnClick);
                    if (!_panelSchedule.Event.HasListener(PanelScheduleEventType.PLUS_GEM_ON_CLICK, PlusGemOnClick))
                        _panelSchedule.Event.AddListener(PanelScheduleEventType.PLUS_GEM_ON_CLICK, PlusGemOnClick);
                    if (!_panelSchedule.Event.HasListener(PanelScheduleEventType.PLUS_GOLD_ON_CLICK, PlusGoldOnClick))
                        _panelSchedule.Event.AddListener(PanelScheduleEventType.PLUS_GOLD_ON_CLICK, PlusGoldOnClick);
                    if (!_panelSchedule.Event.HasListener(PanelScheduleEventType.PLAY_TWEEN_FINISHED, PlayTweenFinished))
                        _panelSchedule.Event.AddListener(PanelScheduleEventType.PLAY_TWEEN_FINISHED, PlayTweenFinished);
                    if (!_panelSchedule.Event.HasListener(PanelScheduleEventType.SCHEDULE_TOGGLE_ON_CLICK, ScheduleToggleOnClick))
                        _panelSchedule.Event.AddListener(PanelScheduleEventType.SCHEDULE_TOGGLE_ON_CLICK, ScheduleToggleOnClick);
                    // The panel is filled only after its events are wired.
                    SetPanelScheduleData();
                    Progress = 1f;
                    break;
            }
        }
        #endregion

        #region UI Logic
        /// <summary>
        /// Fills the panel with the day, player data, attributes, balances and design tables, then
        /// the item counts. The previously used item's toggle is restored only if that item is
        /// still owned; for example, a premium UseItemId with a premium count of 0 leaves both
        /// toggles off.
        /// </summary>
        private void SetPanelScheduleData()
        {
            _panelSchedule.SetGameDay(SingletonBase<Player>.Instance.PlayerSchedule.Day);
            _panelSchedule.SetPlayerData(SingletonBase<Player>.Instance.PlayerSchedule, SingletonBase<Player>.Instance.PlayerCurrency.Balance(CurrencyType.Gold));
            _panelSchedule.SetAttribute(SingletonBase<Player>.Instance.PlayerAttrs.GetBasicAttrs());
            _panelSchedule.SetMoney(SingletonBase<Player>.Instance.PlayerCurrency.Balance(CurrencyType.Gem),
                SingletonBase<Player>.Instance.PlayerCurrency.Balance(CurrencyType.Gold));
            //_set schedule data
            _panelSchedule.SetDesignData(
                SingletonBase<DesignTableManager>.Instance.GetDesignTable<ValueDesignTable>(),
                SingletonBase<DesignTableManager>.Instance.GetDesignTable<DateDesignTable>(),
                SingletonBase<DesignTableManager>.Instance.GetDesignTable<IconDesignTable>(),
                SingletonBase<DesignTableManager>.Instance.GetDesignTable<LessonDesignTable>(),
                SingletonBase<DesignTableManager>.Instance.GetDesignTable<ScheduleDesignTable>(),
                SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>(),
                SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>());
            // Each fill hands the panel a fresh, empty ScheduleData.
            _scheduleData = new ScheduleData();
            _panelSchedule.SetScheduleData(_scheduleData);

            int premiumItemCount = SingletonBase<Player>.Instance.PlayerBackpack.GetItemCount(Code.ScheduleItemId.Premium);
            int advanceItemCount = SingletonBase<Player>.Instance.PlayerBackpack.GetItemCount(Code.ScheduleItemId.Advance);
            _panelSchedule.SetScheduleItemNum(premiumItemCount, advanceItemCount);
            int useItemId = SingletonBase<Player>.Instance.PlayerSchedule.UseItemId;
            if (useItemId == Code.ScheduleItemId.Premium && premiumItemCount > 0)
            {
                _panelSchedule.SetScheduleToggle(0, true);
            }
            else if (useItemId == Code.ScheduleItemId.Advance && advanceItemCount > 0)
            {
               _panelSchedule.SetScheduleToggle(1, true);
            }
            
        }

        /// <summary>
        /// Used when an item prompt is cancelled and inside every purchase callback.
        /// </summary>
        private void DisableScheduleToggle()
        {

                _panelSchedule.SetScheduleToggle(0, false);
                _panelSchedule.SetScheduleToggle(1, false);

        }

        /// <summary>
        /// Confirm callback of the toggle prompt. It relies on _scheduleItemId and _gemCost having
        /// been set by ScheduleToggleOnClick just before.
        /// </summary>
        private void BuyScheduleItem()
        {
            if (_scheduleItemId == Code.ScheduleItemId.None)
                return;
            Action<bool, object[]> buySuccess = (enough, args) =>
            {
                // Both toggles are cleared even when the purchase goes ahead; BuyItemSuccess turns
                // the matching one back on once the purchase succeeds.
                DisableScheduleToggle();
                if(enough)
                {
                    // Sets the collider state through SetColliderEnable, sends the purchase
                    // request with the prompted cost, and lets the coroutine watch it for a
                    // timeout.
                    SingletonBase<SceneGlobal>.Instance.SetColliderEnable(true);
                    ScheduleRpcReq pReq = SingletonBase<Player>.Instance.PlayerSchedule.SendBuyScheduleItemReq(_scheduleItemId, _gemCost);
                    StartCoroutine(WaitScheduleRpcReq(pReq));
                }
            };
            // Id 10101 maps to cost row 6 and any other id to row 7, matching the rows
            // ScheduleToggleOnClick used for the price. That row's type field gives the currency
            // charged.
            int typeId = (_scheduleItemId == 10101) ? 6 : 7;
            var systemCostDesign= SingletonBase<DesignTableManager>.Instance.GetDesignTable<SystemCostDesignTable>();
            CurrencyType costType = (CurrencyType)systemCostDesign.GetDesignData(typeId).type;
            // EnsureBalance reports through the callback whether the balance covers _gemCost.
            SingletonBase<SceneGlobal>.Instance.Currency.EnsureBalance(costType, _gemCost, buySuccess);
        }

        /// <summary>
        /// The fields are written before GO_ASSIST_SUBSCENE is dispatched, so its listener reads
        /// the new schedule, item and length.
        /// </summary>
        private void SendSchedule(bool useGem, int useItemId)
        {
            SingletonBase<Player>.Instance.PlayerSchedule.UseGem = useGem;
            SingletonBase<Player>.Instance.PlayerSchedule.UseItemId = useItemId;
            SingletonBase<Player>.Instance.PlayerSchedule.SchedualLen= _schedule.Length;
            SingletonBase<Player>.Instance.PlayerSchedule.ScheduleItem = _schedule;
            SingletonBase<Player>.Instance.PlayerSchedule.Event.Dispatch(ScheduleEvent.GO_ASSIST_SUBSCENE);

        }

        /// <summary>
        /// Confirm callback of the quota notice, charging the gem cost worked out in
        /// OkButtonOnClick.
        /// </summary>
        private void AddQuota()
        {
            Action<bool, object[]> buySuccess = (enough, args) =>
            {
                if (enough)
                {
                    ScheduleRpcReq pReq = SingletonBase<Player>.Instance.PlayerSchedule.SendAddQuotaReq(_gemCost);
                    StartCoroutine(WaitScheduleRpcReq(pReq));
                    SingletonBase<SceneGlobal>.Instance.SetColliderEnable(true);
                }
            };
            SingletonBase<SceneGlobal>.Instance.Currency.EnsureBalance(CurrencyType.Gem, _gemCost, buySuccess, null);
        }

        /// <summary>
        /// After the panel fills empty days with sleep, the schedule is re-read so the sent array
        /// includes those days.
        /// </summary>
        private void SetEmptyScheduleSleep()
        {
            _panelSchedule.SetEmptySchedule(Code.ScheduleItemId.Sleep);
            _schedule = _panelSchedule.GetSchedule();
            SendSchedule(false, _scheduleItemId);
        }

        /// <summary>
        /// Walks the entries before the last one with running gold and per-item totals. A non-sleep
        /// entry whose running total exceeds the gold balance or item count is turned into sleep on
        /// day + i + 1, and its costs are taken back out so later entries are judged against what
        /// remains. For example, with 100 gold and costs 60, 50, 30, the second entry becomes sleep
        /// and the third (total 90) stays. Only the panel is edited; nothing is sent.
        /// </summary>
        private void ChangeSchedule()
        {
            int totalCost = 0;
            Dictionary<int, int> itemTotalNum = new Dictionary<int, int>();
             
            int day = SingletonBase<Player>.Instance.PlayerSchedule.Day;
            for (int i = 0; i < _schedule.Length - 1; i++)
            {
                int id = _schedule[i].itemId;
                totalCost += _schedule[i].moneyCost;
                if (itemTotalNum.ContainsKey(id))
                    itemTotalNum[id] += _schedule[i].itemCost;
                else
                    itemTotalNum.Add(id, _schedule[i].itemCost);

                // Sleep entries still add to the totals but are never replaced themselves.
                if (_schedule[i].type == Code.ScheduleType.Sleep)
                    continue;
                if (totalCost > SingletonBase<Player>.Instance.PlayerCurrency.Balance(CurrencyType.Gold) ||
                    itemTotalNum[id] > SingletonBase<Player>.Instance.PlayerBackpack.GetItemCount(id))
                {
                    _panelSchedule.ChangeSchedule(day + i + 1, Code.ScheduleItemId.Sleep);
                    totalCost -= _schedule[i].moneyCost;
                    itemTotalNum[id] -= _schedule[i].itemCost;
                }
            }
        }

        /// <summary>
        /// Polls the request once per frame until it is done. A null request ends at once, and a
        /// timeout shows the connection message and returns to the initial state.
        /// </summary>
        private IEnumerator WaitScheduleRpcReq(ScheduleRpcReq req)
        {
            if (req == null)
            {
                yield break;
            }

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
    }

    /// <summary>
    /// Event payload for SubSceneSchedule listeners; in this scene Value holds the next sub-scene
    /// name as a string.
    /// </summary>
    public sealed class SubSceneScheduleEvent : EventBase
    {
        public SubSceneScheduleEvent()
        {
        }
        public SubSceneScheduleEvent(object value)
        {
            _value = value;
        }

        private object _value;
        public object Value
        {
            get { return _value; }
        }
    }
}
