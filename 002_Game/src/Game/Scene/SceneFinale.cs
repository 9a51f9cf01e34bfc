/*
 * Runs the end-of-game finale scene, either for a finished run (after fetching finale data) or for
 * an existing character card opened from "home" (_showCardFinale with _cardUid, which must be set
 * from the previous scene's arguments before OnSceneStart runs). LoadPanel loads and fills the
 * ending panel, then ShowAvgByStepAndNetStep plays the Gratitude, Relationship and Knight avg
 * sequences in order through the "avg" sub scene, skipping any step whose avg id is 0. After the
 * Knight step the ending panel shows its menu and reward, and the reward end starts
 * SwitchToStoreCard, which opens the CG face select and value select panels. Storing a card, or
 * declining to store, sends the finale-over RPC, after which WaitOverReply returns to "prelogin"
 * directly or after the staff roll. _step, _cgs and _selectCgId are the shared state that these
 * callbacks and coroutines advance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using Game.Core.Audio;
using Game.Core.Common;
using Game.Core.Form;
using Game.Core.Gui.Interface;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Attrs;
using Game.Play.CharacterCards;
using Game.Play.Finale;
using Game.Scene.SubScene;
using TitanUtil;
using UnityEngine;

namespace Game.Scene
{
    /// <summary>
    /// Main-type scene that drives the finale through panel events, sub scene callbacks and
    /// RPC-polling coroutines.
    /// </summary>
    public class SceneFinale : SceneBase
    {
        /// <summary>
        /// Parent transform for every panel this scene loads: panel_ending, panel_char_select_cards
        /// and panel_cards_value_selects.
        /// </summary>
        [SerializeField] UIAnchor _centerAnchor;

        /// <summary>
        /// Found by name in OnSceneStart; when its avg finishes, OnSubSceneIsDone moves the finale
        /// to its next step.
        /// </summary>
        SubSceneAvg _subSceneAvg;
        /// <summary>
        /// Last step whose avg was triggered or skipped; it only moves forward, one enum value at a
        /// time.
        /// </summary>
        Step _step;
        /// <summary>
        /// CG ids in the order the face select panel lists them, so a list index picks the CG at
        /// the same index here.
        /// </summary>
        List<int> _cgs;
        /// <summary>
        /// CG picked in the face select panel; reset to 0 by the value panel's back button.
        /// </summary>
        int _selectCgId;
        bool _debug;
        /// <summary>
        /// When true, the avg ids come from the stored card named by _cardUid instead of the
        /// current finale data, and the menu and reward text is skipped.
        /// </summary>
        bool _showCardFinale;
        string _cardUid;
        /// <summary>
        /// Looping audio control kept by CbLoadBgmFin after a load that succeeds.
        /// </summary>
        AudioCtrl _bgm;

        /// <summary>
        /// The order of these values is the play order, because ShowAvgByStepAndNetStep reaches the
        /// next step by adding one to the cast integer.
        /// </summary>
        enum Step
        {
            None,
            Gratitude,
            Relationship,
            Knight,
        }

        /// <summary>
        /// A scene that is not of the main type deactivates itself and skips the state reset.
        /// </summary>
        protected override void OnSceneAwake()
        {
            if (SceneType != SceneType.Main)
            {
                Log.Warn("This scene({0}) has to be the main type.");
                SetActive(false);
                return;
            }

            _step = Step.None;
            _cgs = new List<int>();
            _selectCgId = 0;
        }

        /// <summary>
        /// The sub scene is looked up here and not in OnSceneAwake, so sub scenes must already be
        /// registered when the scene starts.
        /// </summary>
        protected override void OnSceneStart()
        {
            _subSceneAvg = GetSubScene("avg") as SubSceneAvg;

            if (_subSceneAvg == null)
            {
                Log.Warn("Don't have sub scene avg.");
            }

            // Outside production mode no data is requested and no panel is loaded here.
            if (GameRuntime.Mode == GameRuntimeMode.Production)
            {
                if (_showCardFinale == false)
                {
                    // WaitFinaleData also sends the relation and character-card requests and waits
                    // for all three before loading the ending panel.
                    FinaleRpcRequest fReq = SingletonBase<Player>.Instance.PlayerFinale.SendRPCToGetFinaleData();
                    StartCoroutine(WaitFinaleData(fReq));
                }
                else
                {
                    // show exist card
                    StartCoroutine(LoadPanel());
                }
            }


        }

        /// <summary>
        /// Any tutorial still open when the scene is enabled is closed.
        /// </summary>
        protected override void OnSceneEnabled()
        {
            if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
            {
                SingletonBase<SceneGlobal>.Instance.CloseTutorial();
            }
        }

        /// <summary>
        /// Unhooks this scene's handlers from the three panels and clears card mode, so the next
        /// entry defaults to the normal finale unless new arguments set it again.
        /// </summary>
        protected override void OnSceneDisabled()
        {
            // These lookups give null for a panel that was never loaded, which is why each unhook
            // below is guarded.
            PanelCharCardsValueSelect panelVals = SingletonBase<PanelManager>.Instance.GetPanel("panel_cards_value_selects") as PanelCharCardsValueSelect;
            PanelCharCardsFaceSelect panelFs = SingletonBase<PanelManager>.Instance.GetPanel("panel_char_select_cards") as PanelCharCardsFaceSelect;
            PanelEnding panelEnd = SingletonBase<PanelManager>.Instance.GetPanel<PanelEnding>("panel_ending");

            if (panelEnd != null)
            {
                panelEnd.Event.RemoveListener((int) PanelEndingEvent.EventType.MenuEnd, ShowMenuEnd);
                panelEnd.Event.RemoveListener((int) PanelEndingEvent.EventType.RewardEnd, ShowRewardEnd);
            }


            if (panelFs != null)
            {
                panelFs.Event.RemoveListener(PanelCharCardsFaceSelectEventType.CLICK_BACK_BTN,
                    ClickPanelCharCardsFaceSelectBackBtn);
                panelFs.Event.RemoveListener(PanelCharCardsFaceSelectEventType.SELECT_CG_FACE,
                    ClickPanelCharCardsFaceSelectSelectBtn);
            }

            if (panelVals != null)
            {
                panelVals.Event.RemoveListener(PanelCharCardsValueSelectEventType.CLICK_STORE_BTN,
                    ClickPanelCharCardsValueSelectStoreBtn);
                panelVals.Event.RemoveListener(PanelCharCardsValueSelectEventType.CLICK_BACK_BTN,
                    ClickPanelCharCardsValueSelectBackBtn);
            }

            _showCardFinale = false;
            _cardUid = string.Empty;
        }

        protected override void OnSceneSwitched()
        {
        }

        protected override void OnSceneDestroy()
        {
        }

        protected override void OnSceneUpdate()
        {
        }

        protected override void OnSubSceneEnabled(string subSceneName)
        {
        }

        /// <summary>
        /// Reacts only when the avg sub scene reports done while still active, then plays or skips
        /// to the next finale step.
        /// </summary>
        protected override void OnSubSceneIsDone(string subSceneName)
        {
            if (subSceneName == _subSceneAvg.SceneName && _subSceneAvg.IsActive && _subSceneAvg.IsDone)
            {
                ShowAvgByStepAndNetStep();
            }
        }

        /// <summary>
        /// Needs at least two arguments, with a string type first. "GM" reads args[1] as a bool,
        /// and "home" turns on card mode with args[1] as the card uid. Any other type, or a shorter
        /// array, leaves the state unchanged, and a wrongly typed argument throws
        /// InvalidCastException at the cast.
        /// </summary>
        protected override void OnSceneTakeArgsFromLastScene(object[] args)
        {
            if (args.Length > 1)
            {
                string type = (string) args[0];

                if (type == "GM")
                {
                    _debug = (bool) args[1];
                }
                else if (type == "home")
                {
                    _showCardFinale = true;
                    _cardUid = (string) args[1];
                }
            }
        }

        /// <summary>
        /// Transition into a sub scene: the loading panel flies in, the ending show starts, the sub
        /// scene is activated and made current, progress is pumped each frame until loading is
        /// done, then the panel flies out and the sub scene is told the switch is complete.
        /// </summary>
        protected override IEnumerator DoSwitchSubScene(string subSceneName,
            ILoadingBehavior loadingBehavior)
        {
            // Colliders stay enabled for the whole transition and are turned off again only after
            // fly-out.
            SingletonBase<SceneGlobal>.Instance.SetColliderEnable(true);

            loadingBehavior.DoFlyIn();

            while (loadingBehavior.WaitFlyedIn())
            {
                yield return null;
            }

            // The loading behavior must be the PanelEnding itself, as ShowAvgByStepAndNetStep
            // passes it. With any other type the cast gives null and the next line throws.
            PanelEnding panel = loadingBehavior as PanelEnding;

            // Keeps the ending panel open across the switch so that it can keep running the ending
            // show over the sub scene.
            SingletonBase<PanelManager>.Instance.SetDontClosePanelWhenSwitch(panel.name);
            panel.DoEndingShow();

            SceneBase subScene = GetSubScene(subSceneName);

            ChangeCurSubScene(subSceneName);

            subScene.SetActive(true);

            while (!loadingBehavior.RunDone())
            {
                // Re-registered every frame while loading so that the loading panel stays the top
                // panel.
                SingletonBase<PanelManager>.Instance.AddTopPanelWhenActive(
                    loadingBehavior as PanelBase);
                loadingBehavior.UpdateProgressBar(subScene.Progress);
                yield return null;
            }

            loadingBehavior.DoFlyOut();

            while (loadingBehavior.WaitFlyedOut())
            {
                yield return null;
            }

            SingletonBase<SceneGlobal>.Instance.SetColliderEnable(false);

            subScene.SceneSwitched();
        }

        /// <summary>
        /// Advances the finale by one step and returns true on every path. From None it tries
        /// Gratitude (1). If that avg id is 0, _step becomes Gratitude and it recurses to
        /// Relationship (2), then to Knight (3), so it recurses at most three times. A step with an
        /// avg stops there and waits for OnSubSceneIsDone to call again. Once _step is Knight, the
        /// next call shows the ending menu, or in card mode goes back to home.
        /// </summary>
        bool ShowAvgByStepAndNetStep()
        {
            // Knight is reached either after its avg finished or immediately when its avg id was
            // 0.
            if (_step == Step.Knight)
            {
                if(!_showCardFinale)
                {
                    PanelEnding panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelEnding>("panel_ending");
                    panel.ShowMenu();

                    // These listeners are removed in OnSceneDisabled.
                    panel.Event.AddListener((int) PanelEndingEvent.EventType.MenuEnd, ShowMenuEnd);
                    panel.Event.AddListener((int) PanelEndingEvent.EventType.RewardEnd, ShowRewardEnd);
                }
                else
                {
                    // Card mode has no menu or reward, so it goes straight back to "home" and
                    // passes the card uid on.
                    SingletonBase<SceneManager>.Instance.SwitchScene("home", SceneName, _cardUid);
                }

                return true;
            }

            int i = (int) _step;
            ++i;

            // escape packed step
            int futureAvg = GetFutureAvgByStep((Step) i);

            if (futureAvg != 0)
            {
                _subSceneAvg.TriggerAvg(futureAvg);

                PanelEnding panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelEnding>("panel_ending");
                // The transition id is one less than the step, so Gratitude uses transition 0,
                // Relationship 1 and Knight 2.
                int tranId = i - 1;
                panel.OpenEndingTransitions(tranId);
                SwitchSubSceneAndShowLoading("avg", panel, false);

                // _step is set after the switch has started, so when the avg completes the next
                // call starts from this step.
                _step = (Step) i;

                return true;
            }
            else
            {
                _step = (Step) i;
                return ShowAvgByStepAndNetStep();
            }
        }

        /// <summary>
        /// Returns the avg id for a step, taken from the stored card in card mode or from the
        /// current finale data otherwise. 0 means the step has no avg, and that is also the result
        /// for None.
        /// </summary>
        int GetFutureAvgByStep(Step step)
        {
            switch (step)
            {
                case Step.Gratitude:
                    // In card mode _cardUid must name a card held by PlayerCharacterCards.
                    return _showCardFinale
                        ? SingletonBase<Player>.Instance.PlayerCharacterCards[_cardUid].CharCardFuture.CharGratitude.Avg
                        : SingletonBase<Player>.Instance.PlayerFinale.GetCharGratitudeAvg();
                case Step.Knight:
                    return _showCardFinale
                        ? SingletonBase<Player>.Instance.PlayerCharacterCards[_cardUid].CharCardFuture.KnightFuture.Avg
                        : SingletonBase<Player>.Instance.PlayerFinale.GetKnightFutureAvg();
                case Step.Relationship:
                    return _showCardFinale
                        ? SingletonBase<Player>.Instance.PlayerCharacterCards[_cardUid].CharCardFuture.RelationshipFuture.Avg
                        : SingletonBase<Player>.Instance.PlayerFinale.GetRelationshipFutureAvg();
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Builds the CG list for the face select panel, hooks its events and fills its visible
        /// slots. It must run after panel_char_select_cards has been loaded, as SwitchToStoreCard
        /// ensures.
        /// </summary>
        void InitPanelCharCardsFaceSelectData()
        {
            AlbumDesignTable table =
                SingletonBase<DesignTableManager>.Instance.GetDesignTable<AlbumDesignTable>();

            List<AlbumDesignData> charCgs =
                table.GetCharAlbumDesignDataList(
                    SingletonBase<Player>.Instance.PlayerCommonInfo.CharId);
            // Album entries for id 1 are added to those of the player's character, and the same
            // ids are used for ownership below.
            List<AlbumDesignData> slaveCgs =
                table.GetCharAlbumDesignDataList(1);
            charCgs.AddRange(slaveCgs);

            _cgs.Clear();
            // The list starts with the owned CGs of the player's character, followed by the owned
            // CGs of id 1.
            _cgs = SingletonBase<Player>.Instance.PlayerOwnership.GetCGs(
                SingletonBase<Player>.Instance.PlayerCommonInfo.CharId);
            _cgs.AddRange(SingletonBase<Player>.Instance.PlayerOwnership.GetCGs(1));

            // Then it appends the album id of each cost-type entry, so that purchasable CGs come
            // after owned ones. The blacklist, checked by cgId, only filters when
            // GameRuntime.DisableSomeThing is set.
            for (int i = 0; i < charCgs.Count; i++)
            {
                AlbumDesignData data = charCgs[i];

                if (GameRuntime.DisableSomeThing)
                {
                    BlacklistDesignTable bt = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BlacklistDesignTable>();
                    if (bt != null && bt.CheckIdInBlacklist(data.cgId))
                    {
                        continue;
                    }
                }
                
                if (data.type == AlbumDesignTable.CostType)
                {
                    _cgs.Add(data.id);
                }
            }

            PanelCharCardsFaceSelect panelFs =
                SingletonBase<PanelManager>.Instance.GetPanel("panel_char_select_cards") as PanelCharCardsFaceSelect;

            panelFs.Event.AddListener(PanelCharCardsFaceSelectEventType.CLICK_BACK_BTN,
                ClickPanelCharCardsFaceSelectBackBtn);
            panelFs.Event.AddListener(PanelCharCardsFaceSelectEventType.SELECT_CG_FACE,
                ClickPanelCharCardsFaceSelectSelectBtn);

            // Supplies the data for items the scroll view reuses past the slots filled below.
            panelFs.SetItemChangeIndexToShowItemCb(PanelCharCardsFaceSelectItemChange);

            // During the tutorial, the panel's enter-done event moves the tutorial to the card
            // selection step.
            if(SingletonBase<SceneGlobal>.Instance.IsInTutorial())
            {
                Action<PanelCharCardsFaceSelectEvent> tuCb = (PanelCharCardsFaceSelectEvent e) =>
                {
                    SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(TutorialStep.SelectCharCard);
                };

                panelFs.Event.AddListener(PanelCharCardsFaceSelectEventType.ENTER_DONE, tuCb);
            }

            SingletonBase<PanelManager>.Instance.SwitchPanel("panel_char_select_cards");

            int itemCount = panelFs.GetItemCount();
            
            // Fills each slot the panel has. Slots past the end of _cgs are hidden with empty
            // names and price 0. For example, 6 slots and 4 CGs leave indexes 4 and 5 hidden.
            for (int i = 0; i < itemCount; i++)
            {
                if (i < _cgs.Count)
                {
                    int cgId = _cgs[i];
                    string atlas = table.GetSmallAtlasName(cgId);
                    string spirte = table.GetSmallSpriteName(cgId);
                    PanelCharCardsFaceSelect.CardShowType showType =
                        PanelCharCardsFaceSelect.CardShowType.ShowDefault;
                    int price = table.GetCost(cgId);

                    // Cost-type CGs show a coin marker along with their price.
                    if (table.IsCostType(cgId))
                    {
                        showType = PanelCharCardsFaceSelect.CardShowType.ShowCoin;
                    }

                    panelFs.SetCardByListIndex(i, atlas, spirte, showType, price);
                }
                else
                {
                    panelFs.SetCardByListIndex(i,
                        string.Empty, string.Empty,
                        PanelCharCardsFaceSelect.CardShowType.NotShow,
                        0);
                }
            }
        }

        /// <summary>
        /// Fills and shows the value select panel for a chosen CG: its small image, the rank icon
        /// derived from the finale addition, the title of the knight future, and the raw, equipment
        /// and total values of the basic and battle attributes.
        /// </summary>
        void SetPanelCharCardsValueSelect(int cgId)
        {
            if(SingletonBase<SceneGlobal>.Instance.IsInTutorial())
            {
                SingletonBase<SceneGlobal>.Instance.CloseTutorial();
            }
            AlbumDesignTable aTable =
                SingletonBase<DesignTableManager>.Instance.GetDesignTable<AlbumDesignTable>();
            FinaleTittleDesignTable fTable =
                SingletonBase<DesignTableManager>.Instance.GetDesignTable<FinaleTittleDesignTable>();
            string atlas = aTable.GetSmallAtlasName(cgId);
            string spirte = aTable.GetSmallSpriteName(cgId);
            int addition =
                SingletonBase<Player>.Instance.PlayerFinale.GetFinaleAddition();
            int cRank =
                SingletonBase<Player>.Instance.PlayerCharacterCards.GetRank(addition);
            int cRankId =
                CommonIcon.GetRankIconID(cRank);
            string fTitle = fTable.GetTiitle(SingletonBase<Player>.Instance.PlayerFinale.KnightFuture.ID);

            PanelCharCardsValueSelect panelVals =
                SingletonBase<PanelManager>.Instance.GetPanel("panel_cards_value_selects") as PanelCharCardsValueSelect;

            // The two handlers are added only when missing, because this method runs again for
            // every face selection and would otherwise stack duplicate handlers.
            if (!panelVals.Event.HasListener(PanelCharCardsValueSelectEventType.CLICK_STORE_BTN,
                    ClickPanelCharCardsValueSelectStoreBtn))
            {
                panelVals.Event.AddListener(PanelCharCardsValueSelectEventType.CLICK_STORE_BTN,
                    ClickPanelCharCardsValueSelectStoreBtn);
            }

            if (!panelVals.Event.HasListener(PanelCharCardsValueSelectEventType.CLICK_BACK_BTN,
                ClickPanelCharCardsValueSelectBackBtn))
            {
                panelVals.Event.AddListener(PanelCharCardsValueSelectEventType.CLICK_BACK_BTN,
                    ClickPanelCharCardsValueSelectBackBtn);
            }

            // Same tutorial hook as in the face select panel, moving to the first store attribute
            // step.
            if(SingletonBase<SceneGlobal>.Instance.IsInTutorial())
            {
                Action<PanelCharCardsValueSelectEvent> tuCb = (PanelCharCardsValueSelectEvent e) =>
                {
                    SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(TutorialStep.SelectStoreAttr1);
                };

                panelVals.Event.AddListener(PanelCharCardsValueSelectEventType.ENTER_DONE, tuCb);
            }


            // The panel is activated before its values are set.
            SingletonBase<PanelManager>.Instance.SetPanelActive("panel_cards_value_selects", true);

            panelVals.SetCgFaceAndRank(atlas, spirte, cRankId, fTitle);
            panelVals.SetBasicAttrComponentsValue(PanelCharCardsValueSelect.ValueType.Raw,
                SingletonBase<Player>.Instance.PlayerAttrs.GetOriginalBasicAttrs());
            panelVals.SetBasicAttrComponentsValue(PanelCharCardsValueSelect.ValueType.Equipment,
                SingletonBase<Player>.Instance.PlayerAttrs.GetEquipBasicAttrs());
            panelVals.SetBasicAttrComponentsValue(PanelCharCardsValueSelect.ValueType.All,
                SingletonBase<Player>.Instance.PlayerAttrs.GetBasicAttrs());
            panelVals.SetBattleAttrComponentsValue(PanelCharCardsValueSelect.ValueType.Raw,
                SingletonBase<Player>.Instance.PlayerAttrs.GetOriginalBattleAttrs());
            panelVals.SetBattleAttrComponentsValue(PanelCharCardsValueSelect.ValueType.Equipment,
                SingletonBase<Player>.Instance.PlayerAttrs.GetEquipBattleAttrs());
            panelVals.SetBattleAttrComponentsValue(PanelCharCardsValueSelect.ValueType.All,
                SingletonBase<Player>.Instance.PlayerAttrs.GetBattleAttrs());
        }

        /// <summary>
        /// Once the ending menu finishes, the reward part of the ending panel is shown.
        /// </summary>
        void ShowMenuEnd(PanelEndingEvent e)
        {
            PanelEnding panel =SingletonBase<PanelManager>.Instance.GetPanel<PanelEnding>("panel_ending"); 
            panel.ShowReward();
        }

        /// <summary>
        /// Once the reward finishes, the scene moves to the card store flow.
        /// </summary>
        void ShowRewardEnd(PanelEndingEvent e)
        {
            StartCoroutine(SwitchToStoreCard());
        }

        /// <summary>
        /// The store type always includes Raw. Equipment adds the Equipment flag, and All adds
        /// both Equipment and Clothes; for example, with All the store type is Raw | Equipment |
        /// Clothes.
        /// </summary>
        void ClickPanelCharCardsValueSelectStoreBtn(PanelCharCardsValueSelectEvent e)
        {
            // The event value carries the chosen ValueType as a number.
            PanelCharCardsValueSelect.ValueType vType =
                (PanelCharCardsValueSelect.ValueType) (int) e.Value;

            int storeType = (int) SaveCardType.Raw;

            if (vType == PanelCharCardsValueSelect.ValueType.Equipment)
            {
                storeType |= (int) SaveCardType.Equipment;
            }
            else if (vType == PanelCharCardsValueSelect.ValueType.All)
            {
                storeType |= (int) SaveCardType.Equipment | (int) SaveCardType.Clothes;
            }

            AlbumDesignTable aTable =
                SingletonBase<DesignTableManager>.Instance.GetDesignTable<AlbumDesignTable>();

            // A cost-type CG needs enough gems. A non-cost CG must instead pass the gallery
            // ownership check.
            if (aTable.IsCostType(_selectCgId))
            {
                long money = SingletonBase<Player>.Instance.PlayerCurrency.Balance(Game.Play.Currency.CurrencyType.Gem);
                long cost = aTable.GetCost(_selectCgId);

                if (cost > money)
                {
                    // On confirmation it tops the balance up through EnsureBalance and, when that
                    // succeeds, runs this handler again with the same event, so every check
                    // repeats.
                    Action tryMoneyCb = () =>
                    {
                        Action<bool, object[]> cb = (bool enough, object[] args) =>
                        {
                            if (!enough)
                            {
                                
                                SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.BuyCharacterFailure);
                                return;
                            }
                            
                            ClickPanelCharCardsValueSelectStoreBtn(e);
                        };

                        SingletonBase<SceneGlobal>.Instance.Currency.EnsureBalance(
                            Game.Play.Currency.CurrencyType.Gem, cost, cb);
                    };

                    SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(SysMsgID.GoldNotEnoughToSaveCard, tryMoneyCb);
                    return;
                }
            }
            else
            {
                // check gallery
                if (!SingletonBase<Player>.Instance.PlayerOwnership.CheckCgValidity(_selectCgId))
                {
                    SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.DontHaveCgToSaveCard);
                    return;
                }
            }
            
            // Performs the save once any confirmation has been given. It first checks for a free
            // card slot and, when none is free, offers to get one before saving.
            Action cb_ = () =>
            {
                // check store number
                if (!SingletonBase<Player>.Instance.PlayerCharacterCards.CanSaveCard())
                {
                    // The expand-slot cost row is looked up by this id, and its type selects both
                    // the item named in the notice and the currency used below.
                    int typeId = 2;
                    SystemCostDesignTable cTable =
                        SingletonBase<DesignTableManager>.Instance.GetDesignTable<SystemCostDesignTable>();
                    SystemCostDesignData cData = cTable.GetDesignData(typeId);
                    ItemDesignTable iTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
                    ItemDesignData iData = iTable.GetDesignData(cData.type);
                    Action tryMoneyCb = () =>
                    {
                        Action<bool, object[]> cb = (bool enough, object[] args) =>
                        {
                            if (!enough)
                            {
                                SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.BuyCharacterFailure);
                                return;
                            }

                            ClickPanelCharCardsValueSelectStoreBtn(e);
                        };

                        // When CanExpandSlot is false, the balance for the expand price is ensured
                        // and the handler retries. Otherwise an expand RPC is sent and
                        // WaitSaveExpandSlot retries the store after the reply.
                        if(!SingletonBase<Player>.Instance.PlayerCharacterCards.CanExpandSlot())
                        {
                            SingletonBase<SceneGlobal>.Instance.Currency.EnsureBalance((Game.Play.Currency.CurrencyType)cData.type,
                                SingletonBase<Player>.Instance.PlayerCharacterCards.GetExpandSlotPrice(), cb);
                        }
                        else
                        {
                            CharCardsRpcRequest req =
                                SingletonBase<Player>.Instance.PlayerCharacterCards.SendCharCardsExpandSlot(1);

                            // Coroutines cannot start on an inactive object, so nothing is awaited
                            // if the scene was deactivated.
                            if (IsActive)
                            {
                                StartCoroutine(WaitSaveExpandSlot(req, e));
                            }
                        }
                    };

                    SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(SysMsgID.CardNotEnoughToSaveCardNew, tryMoneyCb,
                        null, cData.amount, iData.name);
                    return;
                }

                // storeType is the flag mix worked out at the top of this handler.
                CharCardsRpcRequest req_ =
                    SingletonBase<Player>.Instance.PlayerCharacterCards.SendSaveCharToCard(_selectCgId,
                        storeType);

                if (IsActive)
                {
                    StartCoroutine(WaitSaveFinish(req_));
                }
            };

            // Saving the raw values needs no confirmation. Equipment and All ask first, each with
            // its own message.
            if (vType == PanelCharCardsValueSelect.ValueType.Raw)
            {
                cb_();
            }
            else
            {
                SysMsgID s = SysMsgID.CheckSaveWithEquipment;

                if (vType == PanelCharCardsValueSelect.ValueType.All)
                {
                    s = SysMsgID.CheckSaveWithEquipmentAndClothes;
                }

                SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(s, cb_);
            }
        }

        /// <summary>
        /// Clears the selection so that the next face pick sets it again.
        /// </summary>
        void ClickPanelCharCardsValueSelectBackBtn(PanelCharCardsValueSelectEvent e)
        {
            _selectCgId = 0;
        }

        /// <summary>
        /// Leaving the face select panel asks whether to finish without storing a card, and
        /// confirming ends the finale through DontStoreCharCardCb.
        /// </summary>
        void ClickPanelCharCardsFaceSelectBackBtn(PanelCharCardsFaceSelectEvent e)
        {
            SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(
                SysMsgID.AskNotStoreChar, DontStoreCharCardCb);
        }

        void ClickPanelCharCardsFaceSelectSelectBtn(PanelCharCardsFaceSelectEvent e)
        {
            // The event value is a list index into _cgs, and it must be below _cgs.Count.
            int index = (int) e.Value;

            _selectCgId = _cgs[index];
            SetPanelCharCardsValueSelect(_selectCgId);
        }

        /// <summary>
        /// Scroll view callback for a reused item. It returns false past the end of _cgs and
        /// otherwise sets the item the same way as the fill loop in
        /// InitPanelCharCardsFaceSelectData.
        /// </summary>
        bool PanelCharCardsFaceSelectItemChange(int idx, UICustomScrollViewItem item)
        {
            if (idx >= _cgs.Count)
            {
                return false;
            }

            PanelCharCardsFaceSelect panelFs =
                SingletonBase<PanelManager>.Instance.GetPanel("panel_char_select_cards") as PanelCharCardsFaceSelect;
            AlbumDesignTable table =
                SingletonBase<DesignTableManager>.Instance.GetDesignTable<AlbumDesignTable>();
            int cgId = _cgs[idx];
            string atlas = table.GetSmallAtlasName(cgId);
            string spirte = table.GetSmallSpriteName(cgId);
            PanelCharCardsFaceSelect.CardShowType showType =
                PanelCharCardsFaceSelect.CardShowType.ShowDefault;
            int price = table.GetCost(cgId);

            if (table.IsCostType(cgId))
            {
                showType = PanelCharCardsFaceSelect.CardShowType.ShowCoin;
            }

            panelFs.SetCardWhenItemChange(item, atlas, spirte, showType, price);

            return true;
        }

        void StaffEnd(PanelEndingEvent e)
        {
            // Invoke finds SwitchPrelogin by its name, so renaming that method would silently stop
            // the switch back to "prelogin" 2 seconds after the staff roll.
            Invoke("SwitchPrelogin", 2.0f);
        }

        /// <summary>
        /// Sends the finale-over RPC. It runs both when the player declines to store a card and
        /// after a save succeeds.
        /// </summary>
        void DontStoreCharCardCb()
        {
            FinaleRpcRequest req = SingletonBase<Player>.Instance.PlayerFinale.SendRPCToOver();
            StartCoroutine(WaitOverReply(req));
        }

        void SwitchPrelogin()
        {
            SingletonBase<SceneManager>.Instance.SwitchScene("prelogin");
        }

        /// <summary>
        /// Audio load callback: an error is only logged, and a control that loaded is kept in _bgm
        /// and set to loop.
        /// </summary>
        void CbLoadBgmFin(AudioCtrl audioCtrl, AudioException audioException,
            params object[] args)
        {
            if (audioException != null)
            {
                Log.Warn(audioException.Message);
            }
            else
            {
                if (audioCtrl != null)
                {
                    _bgm = audioCtrl;
                    _bgm.Loop = true;
                }
            }
        }


        /// <summary>
        /// Looks up this scene's row by scene name, follows its bgm id to the bgm row, and starts
        /// building that single clip as Bgm audio. The caller polls the request it returns.
        /// </summary>
        BuildAudioRequest LoadSceneBgm()
        {
            SceneBgmDesignTable sTable =
                SingletonBase<DesignTableManager>.Instance.GetDesignTable<SceneBgmDesignTable>();
            SceneBgmDesignData sData = sTable[SceneName];
            BgmDesignTable bTable =
                SingletonBase<DesignTableManager>.Instance.GetDesignTable<BgmDesignTable>();
            BgmDesignData bData = bTable.GetDesignData(sData.bgmId);
            AudioBuilder builder = new AudioBuilder(Game.Core.Audio.AudioType.Bgm);

            builder.AddClipToBuild(bData.bgm);

            return builder.Build();
        }

        /// <summary>
        /// Waits for the expand-slot reply. A timeout returns to init, and any other reply re-runs
        /// the store handler, which checks the slot count again.
        /// </summary>
        IEnumerator WaitSaveExpandSlot(CharCardsRpcRequest req, PanelCharCardsValueSelectEvent e)
        {
            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }

            ClickPanelCharCardsValueSelectStoreBtn(e);
        }

        /// <summary>
        /// Waits for the save reply. A timeout returns to init. An error of SAVED counts as
        /// success. SLOT_IS_FULL shows the slot message, and every other error stops without a
        /// message. Success ends the finale.
        /// </summary>
        IEnumerator WaitSaveFinish(CharCardsRpcRequest req)
        {
            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }

            if (req.Error != null)
            {
                if (req.Error.No != CharCardsExcptionNo.SAVED)
                {
                    if (req.Error.No == CharCardsExcptionNo.SLOT_IS_FULL)
                    {
                        SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.CardNotEnoughToSaveCardNew);
                    }
                    
                    yield break;
                }
            }

            DontStoreCharCardCb();
        }

        /// <summary>
        /// Waits for the finale-over reply and stops on a timeout or an error. It then closes the
        /// value panel if it is open and hides the face panel.
        /// </summary>
        IEnumerator WaitOverReply(FinaleRpcRequest req)
        {
            while (!req.IsDone)
            {
                yield return null;
            }

            if (req.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }

            if (req.Error != null)
            {
                yield break;
            }

            PanelCharCardsValueSelect panelcv =
                    SingletonBase<PanelManager>.Instance.GetPanel<PanelCharCardsValueSelect>("panel_cards_value_selects");

            if (panelcv.IsActive)
            {
                panelcv.ClosePanel();
            }
            
            PanelCharCardsFaceSelect panelfs =
                SingletonBase<PanelManager>.Instance.GetPanel<PanelCharCardsFaceSelect>("panel_char_select_cards");

            panelfs.SetActive(false);

            // A player who has not finished the tutorial gets the tutorial's end step and a
            // save-success message whose callback switches to "prelogin". Everyone else sees the
            // staff roll, and StaffEnd then switches.
            if (!SingletonBase<Player>.Instance.PlayerCommonInfo.TutorialFinish)
            {
                if (SingletonBase<SceneGlobal>.Instance.IsInTutorial())
                {
                    SingletonBase<SceneGlobal>.Instance.DoSpecificTutorial(TutorialStep.TutorialStepEnd);
                    SingletonBase<SceneGlobal>.Instance.CloseTutorial();
                }

                SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.SaveCardSuccess, () =>
                {
                    SingletonBase<SceneManager>.Instance.SwitchScene("prelogin");
                });
            }
            else
            {
                PanelEnding panelEnding = SingletonBase<PanelManager>.Instance.GetPanel<PanelEnding>("panel_ending");
                panelEnding.Event.AddListener((int) PanelEndingEvent.EventType.StaffEnd, StaffEnd);
                panelEnding.OpenStaff();
            }
        }

        /// <summary>
        /// The relation and card init requests go out at once, so all three run in parallel while
        /// they are waited on one after another. A timeout in any of them returns to init, but only
        /// an error in the finale request is handled. Progress reaches 0.5 before the ending panel
        /// starts loading.
        /// </summary>
        IEnumerator WaitFinaleData(FinaleRpcRequest req)
        {
            Play.CommonInfo.CommonInfoRpcReq creq = SingletonBase<Player>.Instance.PlayerCommonInfo.SendRelationDataReq();
            CharCardsRpcRequest ccreq = SingletonBase<Player>.Instance.PlayerCharacterCards.RequestInitData();

            while (!req.IsDone)
            {
                yield return null;
            }
          
            while (!creq.IsDone)
            {
                yield return null;
            }
            
            while (!ccreq.IsDone)
            {
                yield return null;
            }
            
            if (req.TimeOut || creq.TimeOut || ccreq.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }

            if (req.Error != null)
            {
                SingletonBase<SceneGlobal>.Instance.ShowErrorMsgAndReturnInit();
                Log.Error("{0}", req.Error);
                yield break;
            }

            Progress = 0.5f;

            StartCoroutine(LoadPanel());
        }

        /// <summary>
        /// Loads panel_ending under the center anchor, fills its menu and reward text outside card
        /// mode, reports full progress and starts the first finale step. On the finale-data path,
        /// progress goes 0.5, then 0.8, then 1.0.
        /// </summary>
        IEnumerator LoadPanel()
        {
            LoadPanelRequest lreq = SingletonBase<PanelManager>.Instance.LoadPanel(
                "panel_ending", _centerAnchor.transform);

            while (!lreq.IsDone)
            {
                yield return null;
            }

            Progress += 0.3f;

            yield return new WaitForSeconds(0.2f);

            if (!_showCardFinale)
            {
                PanelEnding panel = SingletonBase<PanelManager>.Instance.GetPanel<PanelEnding>("panel_ending");

                // show menu text
                string playerName = SingletonBase<Player>.Instance.PlayerNaming.GetName();
                int charId = SingletonBase<Player>.Instance.PlayerCommonInfo.CharId;
                CharacterDesignTable ctable =
                    SingletonBase<DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>();
                CharacterDesignData cdata = ctable.GetDesignData(charId);
                SysMsgDesignTable stable =
                    SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>();
                SysMsgDesignData sData = stable.GetDesignData((int) SysMsgID.EndingRelationshipTittle);

                // Without character design data the menu text is skipped, but the reward data is
                // still set.
                if (cdata != null)
                {
                    string charName = cdata.shortName;

                    string attributes = string.Empty;

                    // One line per basic attribute value, each followed by a blank line. For
                    // example, values 10 and 12 give "10\n\n12\n\n".
                    foreach (BasicAttrType t in
                        Enum.GetValues(typeof(BasicAttrType)))
                    {
                        int v = SingletonBase<Player>.Instance.PlayerAttrs.GetBasicAttr(t);

                        attributes = string.Format("{0}{1}\n\n", attributes, v.ToString());
                    }

                    string record = string.Empty;

                    foreach (BattleAttrType t in
                        Enum.GetValues(typeof(BattleAttrType)))
                    {
                        int v = SingletonBase<Player>.Instance.PlayerAttrs.GetBattleAttr(t);

                        record = string.Format("{0}{1}\n\n", record, v.ToString());
                    }

                    // The record lists the battle attribute values the same way and ends with the
                    // gold balance, with no trailing newline.
                    record = string.Format("{0}{1}", record,
                        SingletonBase<Player>.Instance.PlayerCurrency.Balance(Game.Play.Currency.CurrencyType.Gold).ToString());

                    string relationshipTittle = string.Empty;
                    string relationship = string.Empty;

                    // Builds two parallel columns for each related character: the short name
                    // followed by the title text, and the relationship value on the matching line.
                    foreach (int id in panel.RelationshipCharIDs)
                    {
                        CharacterDesignData data = ctable.GetDesignData(id);

                        relationshipTittle = string.Format("{0}{1}{2}\n\n",
                            relationshipTittle, data.shortName, sData.text);
                        int value = SingletonBase<Player>.Instance.PlayerCommonInfo.GetRelationship(id);

                        relationship = string.Format("{0}{1}\n\n", relationship, value.ToString());
                    }

                    panel.SetMenuText(playerName, charName, attributes, record, relationshipTittle, relationship);
                }

                // show reward
                BasicAttrs oriAttrs =
                    SingletonBase<Player>.Instance.PlayerAttrs.GetOriginalBasicAttrs();
                // Sum of the original basic attribute values, passed to the panel with the
                // attribute reward.
                int attrSum = 0;

                foreach (KeyValuePair<BasicAttrType, int> attr in oriAttrs.IterateAttrs())
                {
                    attrSum += attr.Value;
                }

                int relationSum = SingletonBase<Player>.Instance.PlayerCommonInfo.RelationshipSum;

                // Reward index 3 is used on the first finale and 4 on later ones. Index 1 is used
                // for attributes and 2 for relationship.
                int finaleItemID = SingletonBase<Player>.Instance.PlayerFinale.FirstFinale ?
                    SingletonBase<Player>.Instance.PlayerFinale.GetRewardItem(3) :
                    SingletonBase<Player>.Instance.PlayerFinale.GetRewardItem(4);
                
                int finaleReward = SingletonBase<Player>.Instance.PlayerFinale.FirstFinale ? 
                    SingletonBase<Player>.Instance.PlayerFinale.GetRewardCount(3) :
                    SingletonBase<Player>.Instance.PlayerFinale.GetRewardCount(4);
                
                int attrsItemID = SingletonBase<Player>.Instance.PlayerFinale.GetRewardItem(1);

                int attrsReward = SingletonBase<Player>.Instance.PlayerFinale.GetRewardCount(1);

                int relationshipItemID = SingletonBase<Player>.Instance.PlayerFinale.GetRewardItem(2);

                int relationshipReward = SingletonBase<Player>.Instance.PlayerFinale.GetRewardCount(2);

                ItemDesignTable iTable =
                    SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
                ItemDesignData attrsItem = iTable.GetDesignData(attrsItemID);
                ItemDesignData relationshipItemItem = iTable.GetDesignData(relationshipItemID);
                ItemDesignData finaleItem = iTable.GetDesignData(finaleItemID);

                panel.SetRewardData(attrSum, attrsReward, relationSum, relationshipReward, finaleReward,
                    SingletonBase<Player>.Instance.PlayerFinale.FirstFinale ? (int) SysMsgID.FirstFinaleBouns : (int) SysMsgID.OtherTimesFinaleBouns,
                    attrsItem.icon, relationshipItemItem.icon, finaleItem.icon);
            }

            Progress = 1.0f;

            // This is an if and not a loop, so it waits at most one frame for the current loading
            // panel before the first step starts.
            if (!SingletonBase<SceneManager>.Instance.CurLoadingPanel.RunDone())
            {
                yield return null;
            }

            ShowAvgByStepAndNetStep();
        }

        /// <summary>
        /// Switches from the ending to card storing behind transition panel 2. Once the panel has
        /// flown in, it hides the ending panel and the avg sub scene, polls the CG ownership data,
        /// loads the two card panels and starts the looping scene bgm. It then finishes the
        /// transition and fills the face select panel.
        /// </summary>
        IEnumerator SwitchToStoreCard()
        {
            ILoadingBehavior loadingBehavior = SingletonBase<SceneGlobal>.Instance.ShowTransitionsPanel2();
            SingletonBase<SceneGlobal>.Instance.SetColliderEnable(true);
            loadingBehavior.DoFlyIn();

            while (loadingBehavior.WaitFlyedIn())
            {
                yield return null;
            }
            
            SingletonBase<PanelManager>.Instance.SetPanelActive("panel_ending", false);
            _subSceneAvg.SetActive(false);

            Game.Play.Ownership.OwnershipRpcRequest oreq =
                SingletonBase<Player>.Instance.PlayerOwnership.GetOrPollCgsReq();

            while (!oreq.IsDone)
            {
                yield return null;
            }

            // A timeout always returns to init. An error is fatal only when the CGs were never
            // fetched, so CG data already held lets the flow continue.
            if (oreq.TimeOut)
            {
                SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }

            if (oreq.Error != null && !SingletonBase<Player>.Instance.PlayerOwnership.IsGetCgs)
            {
                SingletonBase<SceneGlobal>.Instance.ShowErrorMsgAndReturnInit();
                Log.Error("{0}", oreq.Error);
                yield break;
            }
            
            LoadPanelRequest panelReq = SingletonBase<PanelManager>.Instance.LoadPanel(
                "panel_char_select_cards", _centerAnchor.transform);

            while (!panelReq.IsDone)
            {
                yield return null;
            }

            panelReq = SingletonBase<PanelManager>.Instance.LoadPanel(
                "panel_cards_value_selects", _centerAnchor.transform);

            while (!panelReq.IsDone)
            {
                yield return null;
            }

            BuildAudioRequest areq = LoadSceneBgm();

            while (!areq.IsDone)
            {
                yield return null;
            }

            // The control from this request is played and looped directly, not kept in _bgm.
            if (areq.AudioCtrl != null)
            {
                areq.AudioCtrl.Loop = true;
                areq.AudioCtrl.Play();
            }

            while (!loadingBehavior.RunDone())
            {
                loadingBehavior.UpdateProgressBar(1.0f);
                yield return null;
            }

            loadingBehavior.DoFlyOut();

            while (loadingBehavior.WaitFlyedOut())
            {
                yield return null;
            }
            
            SingletonBase<SceneGlobal>.Instance.SetColliderEnable(false);

            // Runs last because it reads the loaded panels and switches to the face select panel.
            InitPanelCharCardsFaceSelectData();
        }
    }
}
