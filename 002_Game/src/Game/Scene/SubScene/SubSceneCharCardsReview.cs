/*
 * Runs the character-card review scene: it loads card data and two panels, shows a paged grid of
 * card slots, and lets the player open a card's detail view with a 3D model, delete a card, buy
 * extra slots or move to the finale scene. The grid methods share _cardDataUids, _curPage and
 * _maxPage, and they are recomputed from the player's card component whenever cards or slots
 * change. Panel and ESC listeners are attached during PreDoWhenEnable and InitPanelCharCardsData
 * and removed in OnSceneDisabled, which also drops the model and clears the uid state. While the
 * scene updates, ClosePanelAndSendReq on the card component runs every 60 real seconds and again
 * on disable.
 */
using System;
using System.Collections;
using TitanUtil;
using UnityEngine;
using Game.Common;
using Game.Core.Common;
using Game.Core.Form;
using Game.Core.Model.Character;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Attrs;
using Game.Play.CharacterCards;
using Game.Play.Currency;

namespace Game.Scene.SubScene
{
    public class SubSceneCharCardsReview : SceneBase
    {
        // ==============
        // inspector 屬性
        // ==============

        [SerializeField] 
        UIAnchor _centerAnchor;

        /// <summary>
        /// Parent transform for the built character model; its layer is copied onto the model and
        /// the model's direct children.
        /// </summary>
        [SerializeField]
        Transform _alanPosition;

        // =========
        // 私有欄位
        // =========

        string[] _cardDataUids;

        /// <summary>
        /// Uid of the card shown in the info panel, or empty when none is open; PreDoWhenEnable
        /// opens the info panel if this is non-empty.
        /// </summary>
        string _curUid;
        CharCtrl _charCtrl;
        /// <summary>
        /// Realtime timestamp of the last periodic ClosePanelAndSendReq call.
        /// </summary>
        float _checkTime;
        /// <summary>
        /// Becomes true after the first enable that gets past loading, so later enables skip the
        /// data request and panel loads.
        /// </summary>
        bool _init;

        /// <summary>
        /// One-based current page; _maxPage is the page count from SetPanelCharCardsMaxPage, and
        /// paging keeps _curPage within 1.._maxPage.
        /// </summary>
        int _curPage;
        int _maxPage;

        // ==========
        // 公開方法
        // ==========

        public void SetCardUid(string uid)
        {
            // If this runs before the scene is enabled, the non-empty uid makes PreDoWhenEnable
            // open that card's detail view straight away.
            _curUid = uid;
        }

        // ========
        // 保護方法
        // ========

        protected override void OnSceneAwake()
        {
            SceneName = "char_cards";
            // Empty values rather than null, so the later Length checks and _curUid.Equals calls
            // have something to work on.
            _cardDataUids = new string[0];
            _curUid = string.Empty;
            _checkTime = 0.0f;
            _init = false;
        }

        protected override void OnSceneStart()
        {
        }

        protected override void OnSceneUpdate()
        {
            // 60 秒處理一次
            if (Time.realtimeSinceStartup - _checkTime >= 60)
            {
                // Uses realtimeSinceStartup, so the 60 second interval is measured in real seconds
                // and is not affected by Time.timeScale.
                SingletonBase<Player>.Instance.PlayerCharacterCards.ClosePanelAndSendReq();
                _checkTime = Time.realtimeSinceStartup;
            }
        }

        protected override void OnSceneEnabled()
        {
            // Runs as a coroutine because the first enable waits across frames for the data
            // request and the panel loads.
            StartCoroutine(PreDoWhenEnable());
        }

        protected override void OnSceneDisabled()
        {
            // Sends pending card changes before the scene leaves.
            SingletonBase<Player>.Instance.PlayerCharacterCards.ClosePanelAndSendReq();

            // Removes the same handlers that the enable path added, so a later enable does not
            // register them twice; the null checks skip any panel that GetPanel cannot return.
            var panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_char_cards") 
                as PanelCharacterCards;
            if (panel != null)
            {
                panel.Event.RemoveListener(PanelCharacterCardsEventType.CLICK_CHANGE_PAGE, ChangePanelCharCardsPage);
                panel.Event.RemoveListener(PanelCharacterCardsEventType.CLICK_CLOSE_PANEL, OnClosePanelCharCards);
                panel.Event.RemoveListener(PanelCharacterCardsEventType.CLICK_EXPAND_SLOT, PanelCharCardsClickExpandSlot);
                panel.Event.RemoveListener(PanelCharacterCardsEventType.DELETE_CARD, PanelCharCardsSentDeleteCard);
                panel.Event.RemoveListener(PanelCharacterCardsEventType.CLICK_SHOW_INFO, PanelCharCardsClickShowInfo);
            }

            var panelInfo = SingletonBase<PanelManager>.Instance.GetPanel("panel_char_card_info") 
                as PanelCharInfo;
            if (panelInfo != null)
            {
                panelInfo.Event.RemoveListener(PanelCharInfoEventType.BACK_ON_CLICK, PanelCardsInfoBackToPanelCharCards);
                panelInfo.Event.RemoveListener(PanelCharInfoEventType.FINALE_ON_CLICK, PanelCardsInfoClickToShowFinale);
                panelInfo.Event.RemoveListener(PanelCharInfoEventType.PLAY_TWEEN_FINISHED, PanelCardsInfoBackTweenFinish);
            }

            SingletonBase<SceneGlobal>.Instance.Event.RemoveListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);

            // Resets the uid list and the selected uid, so the next enable reloads the list and
            // does not reopen the old card.
            _cardDataUids = new string[0];
            _curUid = string.Empty;
            if (null != _charCtrl)
            {
                // The model only lives while the info view is open, so it is destroyed here
                // together with the reference.
                UnityEngine.Object.Destroy(_charCtrl.gameObject);
                _charCtrl = null;
            }
        }

        protected override void OnSceneDestroy()
        {
        }

        // =====
        // 邏輯
        // =====

        void InitPanelCharCardsData()
        {
            // Each time the grid is set up, it starts again on the first page.
            _curPage = 1;

            _cardDataUids = SingletonBase<Player>.Instance.PlayerCharacterCards.GetAllUids();

            var panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_char_cards")
                as PanelCharacterCards;
            // The panel is switched in before the counts are read, because the max page and card
            // UI both use the panel's widget count.
            SingletonBase<PanelManager>.Instance.SwitchPanel("panel_char_cards");
            SetPanelCharCardsMaxPage();
            SetPanelCharCardsCardUI();
            SetPanelCharCardsPageText();

            // Added on every enable and removed in OnSceneDisabled, keeping one registration per
            // handler.
            panel.Event.AddListener(PanelCharacterCardsEventType.CLICK_CHANGE_PAGE, ChangePanelCharCardsPage);
            panel.Event.AddListener(PanelCharacterCardsEventType.CLICK_CLOSE_PANEL, OnClosePanelCharCards);
            panel.Event.AddListener(PanelCharacterCardsEventType.CLICK_EXPAND_SLOT, PanelCharCardsClickExpandSlot);
            panel.Event.AddListener(PanelCharacterCardsEventType.DELETE_CARD, PanelCharCardsSentDeleteCard);
            panel.Event.AddListener(PanelCharacterCardsEventType.CLICK_SHOW_INFO, PanelCharCardsClickShowInfo);
        }

        void SetPanelCharCardsMaxPage()
        {
            var panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_char_cards")
                as PanelCharacterCards;
            // Number of card widgets on one page; it is the divisor for the page count.
            int cardsShown = panel.GetCardsCount();
            int allSlots = SingletonBase<Player>.Instance.PlayerCharacterCards.CardSlots;
            // Counts one extra position for the expand symbol, but only while the total stays
            // under 50; for example 49 slots stays 49, because 50 is not below 50.
            if (allSlots + 1 < 50)
            {
                allSlots++;
            }
            // Ceiling division. Example: 12 slots become 13 with 6 widgets per page, and 13 % 6 =
            // 1 gives 13 / 6 + 1 = 3 pages.
            int maxPage = (allSlots % cardsShown == 0) ? (allSlots / cardsShown) : (allSlots / cardsShown + 1);
            _maxPage = maxPage;
        }

        void SetPanelCharCardsCardUI()
        {
            var panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_char_cards")
                as PanelCharacterCards;
            int cardsSlots = SingletonBase<Player>.Instance.PlayerCharacterCards.CardSlots;
            for (int i = 0; i < panel.GetCardsCount(); i++)
            {
                // Maps the widget index on this page to a position in the whole slot list.
                var realPanelCharCardsIndex = GetPanelCharCardsRealIndexFromCardUiIndex(i);

                var showType = PanelCharacterCards.CardShowType.NotShow;
                string atlasName = string.Empty;
                string spriteName = string.Empty;
                int iconId = 0;
                string titleName = string.Empty;
               
                // Picks the state by position: a card exists gives ShowCG, an unused owned slot
                // gives ShowDefault, exactly the slot count gives the expand ShowSymbol, and
                // anything past that is NotShow. Example with 5 cards and 8 slots: 0–4 CG, 5–7
                // default, 8 symbol, 9 and up hidden.
                if (_cardDataUids.Length > realPanelCharCardsIndex)
                {
                    showType = PanelCharacterCards.CardShowType.ShowCG;
                    var uid = _cardDataUids[realPanelCharCardsIndex];
                    // CgFace, not CharID, selects the small album atlas and sprite.
                    int charID = SingletonBase<Player>.Instance.PlayerCharacterCards[uid].CgFace;
                    var albumDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<AlbumDesignTable>();
                    var finaleTitleDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<FinaleTittleDesignTable>();
                    atlasName = albumDesignTable.GetSmallAtlasName(charID);
                    spriteName = albumDesignTable.GetSmallSpriteName(charID);
                    int rank = SingletonBase<Player>.Instance.PlayerCharacterCards.GetRank(uid);
                    iconId = CommonIcon.GetRankIconID(rank);

                    var card = SingletonBase<Player>.Instance.PlayerCharacterCards[uid];
                    // 取得頭銜
                    if (null != card.CharCardFuture)
                    {
                        // The title comes from the KnightFuture ID, and only cards with a
                        // CharCardFuture get one; other cards keep an empty title.
                        int titleId = card.CharCardFuture.KnightFuture.ID;
                        titleName = finaleTitleDesignTable.GetTiitle(titleId);
                    }
                }
                else if (cardsSlots > realPanelCharCardsIndex)
                {
                    showType = PanelCharacterCards.CardShowType.ShowDefault;
                }
                else if (cardsSlots == realPanelCharCardsIndex)
                {
                    showType = PanelCharacterCards.CardShowType.ShowSymbol;
                }

                // Every widget on the page is written on each pass, so widgets left over from an
                // earlier page or list are overwritten.
                panel.SetCard(i, showType, titleName, atlasName, spriteName, iconId);
            }
        }

        /// <summary>
        /// Fills the info panel for _curUid and starts building the model asynchronously; _curUid
        /// must be a key in the player's cards.
        /// </summary>
        void SetPanelCharCardInfo()
        {
            var player = SingletonBase<Player>.Instance;
            var cards = player.PlayerCharacterCards;

            // 打開角色詳細資訊面板
            SingletonBase<PanelManager>.Instance.SwitchPanel("panel_char_card_info");
            var panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_char_card_info")
                as PanelCharInfo;
            // Starts the entering tween right after the switch; the matching leaving tween is
            // handled through PLAY_TWEEN_FINISHED.
            panel.PlayTweenGroup(PanelCharInfoTweenGroup.Entering, true);

            // Sets one row for every value in BasicAttrType.
            foreach (BasicAttrType type in Enum.GetValues(typeof(BasicAttrType)))
            {
                panel.SetBasicAttr(type, cards[_curUid].BasicAttrs[type]);
            }

            foreach (BattleAttrType type in Enum.GetValues(typeof(BattleAttrType)))
            {
                // A card without BattleAttrs shows 0 for every battle attribute.
                panel.SetBattleAttr(type, null != cards[_curUid].BattleAttrs ? cards[_curUid].BattleAttrs[type] : 0);
            }

            // 設置專屬資訊
            if (null != cards[_curUid].CharCardFuture)
            {
                // The three future IDs are each looked up as titles in FinaleTittleDesignTable and
                // placed in the birthday, tall and measurements labels; cards without a
                // CharCardFuture leave these labels untouched.
                int birthday = cards[_curUid].CharCardFuture.CharGratitude.ID;
                int tall = cards[_curUid].CharCardFuture.KnightFuture.ID;
                int measurements = cards[_curUid].CharCardFuture.RelationshipFuture.ID;
                var finaleTitleTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<FinaleTittleDesignTable>();
                panel.SetBirthdayLabel(finaleTitleTable.GetTiitle(birthday));
                panel.SetTallLabel(finaleTitleTable.GetTiitle(tall));
                panel.SetMeasurementsLabel(finaleTitleTable.GetTiitle(measurements));
            }
            
            //設置Rank
            int rank = player.PlayerCharacterCards.GetRank(_curUid);
            panel.SetRank(rank);

            // 設置角色立繪
            var charID = cards[_curUid].CharID;
            var clothID = cards[_curUid].Clothes;
            var charTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<CharacterDesignTable>();
            var clothTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ClothDesignTable>();
            CharacterDesignData charData = charTable.GetDesignData(charID);
            // A missing character or cloth row returns before the name and model are set, leaving
            // the attributes and rank already shown.
            if (null == charData)
            {
                return;
            }
            ClothDesignData clothData = clothTable.GetDesignData(clothID);
            if (null == clothData)
            {
                return;
            }
            panel.SetCharName(charData.shortName);
            string bodyName = charData.avgModelName;
            string faceName = charData.avgFace;
            string hairName = charData.avgHair;
            string clothModelName = clothData.model;

            // 角色模型是從 avg_char 載入的，而且 avg_char 不支援換衣服
            // 這邊直接換實際要使用的衣服貼圖
            var builder = new CharBuilder(CharType.Avg, bodyName);
            // The base part name is the body name plus "_00000_body"; for a body name "x" that
            // gives "x_00000_body", and the controller is named the same way.
            builder.AddPartToBuild(CharPartType.Base, string.Format("{0}_00000_body", bodyName));
            builder.AddPartToBuild(CharPartType.Hair, hairName);
            builder.AddPartToBuild(CharPartType.Face, faceName);
            builder.AddPartToBuild(CharPartType.Body, clothModelName); // 使用衣服
            builder.SetAnimCtrller(string.Format("{0}_controller_00", bodyName));
            // The build completes later in CbBuildAvgChar, which places the model and stores it in
            // _charCtrl.
            builder.Build(CbBuildAvgChar);
        }

        void SetPanelCharCardsPageText()
        {
            var panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_char_cards")
                as PanelCharacterCards;
            var sysTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable("sysmsg")
                as SysMsgDesignTable;
            // Sysmsg entry 1164 is a format string that receives the current page; the second
            // string is "current/max", for example "2/3".
            string title = sysTable.GetText(1164);
            panel.ShowPageText(string.Format(title, _curPage), string.Format("{0}/{1}", _curPage, _maxPage));
        }

        int GetPanelCharCardsRealIndexFromCardUiIndex(int index)
        {
            var panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_char_cards") 
                as PanelCharacterCards;
            int allCardsCount = panel.GetCardsCount();
            // Converts the one-based page to zero-based, clamped at 0. Example: 6 widgets, page 2,
            // widget 3 gives 6 * 1 + 3 = 9.
            int curPage = Mathf.Max(0, _curPage - 1);
            int panelCharCardsRealIndex = allCardsCount * curPage + index;
            return panelCharCardsRealIndex;
        }

        // ========
        // 事件處理
        // ========
        
        void PanelCharCardsClickShowInfo(PanelCharacterCardsEvent evt)
        {
            var panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_char_card_info") 
                as PanelCharInfo;
            // Grid clicks are ignored while the info panel is open.
            if (panel.IsActive)
            {
                return;
            }

            int index = (int)evt.Value;
            int realIndex = GetPanelCharCardsRealIndexFromCardUiIndex(index);
            // Clicking a position with no card does nothing.
            if (_cardDataUids.Length <= realIndex)
            {
                return;
            }
            _curUid = _cardDataUids[realIndex];

            SetPanelCharCardInfo();
        }

        void PanelCharCardsClickExpandSlot(PanelCharacterCardsEvent evt)
        {
            var panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_char_card_info")
                as PanelCharInfo;
            if (panel.IsActive)
            {
                return;
            }

            // Row 2 of SystemCostDesignTable supplies the currency type and amount; the type is
            // also used as an item ID for the name shown in the prompt.
            int costID = 2;
            var systemCostTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SystemCostDesignTable>();
            SystemCostDesignData systemCostData = systemCostTable.GetDesignData(costID);

            var itemTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
            var costItemData = itemTable.GetDesignData(systemCostData.type);

            // Asks for confirmation, filling in the cost amount and item name; the lambda only
            // runs if the player confirms.
            SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(
                SysMsgID.AskToExpandSlotNew, 
                () => {
                    // Callback for EnsureBalance: when the balance is short it shows a failure
                    // message; otherwise it re-enters this handler with null, whose event is
                    // unused, so the prompt appears again.
                    Action<bool, object[]> func = (enough, args) =>
                    {
                        if (!enough)
                        {
                            SingletonBase<SceneGlobal>.Instance.ShowInfoMsg(SysMsgID.BuyCharacterFailure);
                            return;
                        }

                        PanelCharCardsClickExpandSlot(null);
                    };

                    // If CanExpandSlot is false, EnsureBalance is given the expand price; only the
                    // true branch expands straight away.
                    if (!SingletonBase<Player>.Instance.PlayerCharacterCards.CanExpandSlot())
                    {
                        Game.Play.Currency.CurrencyType currencyType = (Game.Play.Currency.CurrencyType)systemCostData.type;
                        SingletonBase<SceneGlobal>.Instance.Currency.EnsureBalance(
                            currencyType,
                            SingletonBase<Player>.Instance.PlayerCharacterCards.GetExpandSlotPrice(), func);
                    }
                    else
                    {
                        // After expanding, the page count is recomputed first, so the page text
                        // and card UI use the new slot total.
                        SingletonBase<Player>.Instance.PlayerCharacterCards.ExpandSlot();
                        SetPanelCharCardsMaxPage();
                        SetPanelCharCardsPageText();
                        SetPanelCharCardsCardUI(); // 更新 panel 
                    }
                },
                null, systemCostData.amount, costItemData.name);
        }

        void PanelCharCardsSentDeleteCard(PanelCharacterCardsEvent evt)
        {
            int index = (int)evt.Value;
            int realIndex = GetPanelCharCardsRealIndexFromCardUiIndex(index);
            // Delete requests on empty positions are ignored.
            if (_cardDataUids.Length <= realIndex)
            {
                return;
            }

            SingletonBase<SceneGlobal>.Instance.ShowNoticeMsg(SysMsgID.CheckDeleteCharCard, () =>
            {
                // realIndex is captured when the player clicks and is used only once the player
                // confirms.
                SingletonBase<Player>.Instance.PlayerCharacterCards.DeleteCard(_cardDataUids[realIndex]);
                // The uid list is reloaded because deleting shifts the later cards down by one
                // index.
                _cardDataUids = SingletonBase<Player>.Instance.PlayerCharacterCards.GetAllUids();
                SetPanelCharCardsMaxPage();
                SetPanelCharCardsCardUI(); // 更新 panel 
            });
        }

        void OnClosePanelCharCards(PanelCharacterCardsEvent evt)
        {
            // Marks the scene as finished for SceneBase.
            IsDone = true;
        }

        void ChangePanelCharCardsPage(PanelCharacterCardsEvent evt)
        {
            // Only the sign of the value matters: positive moves forward and anything else moves
            // back. The result is clamped, so moving forward on page 3 of 3 stays on 3.
            int page = (int)evt.Value;
            if (page > 0)
            {
                _curPage = Mathf.Min(_maxPage, _curPage + 1);
            }
            else
            {
                _curPage = Mathf.Max(1, _curPage - 1);
            }

            SetPanelCharCardsPageText();
            SetPanelCharCardsCardUI();
        }

        void PanelCardsInfoBackToPanelCharCards(PanelCharInfoEvent evt)
        {
            var panel = SingletonBase<PanelManager>.Instance.GetPanel("panel_char_card_info") as PanelCharInfo;
            // Only starts the leaving tween; the return to the grid happens in
            // PanelCardsInfoBackTweenFinish once the tween ends.
            panel.PlayTweenGroup(PanelCharInfoTweenGroup.Leaving, true);
        }

        void PanelCardsInfoBackTweenFinish(PanelCharInfoEvent evt)
        {
            // Reacts only to the Leaving group, so the end of the entering tween does not close
            // the view.
            var group = (PanelCharInfoTweenGroup)(int)evt.Value;
            if (group == PanelCharInfoTweenGroup.Leaving)
            {
                // Returns to the grid, clears the selection and destroys the model built for the
                // info view.
                SingletonBase<PanelManager>.Instance.SwitchPanel("panel_char_cards");
                _curUid = string.Empty;
                if (null != _charCtrl)
                {
                    UnityEngine.Object.Destroy(_charCtrl.gameObject);
                    _charCtrl = null;
                }
                SetPanelCharCardsMaxPage();
            }
        }

        void PanelCardsInfoClickToShowFinale(PanelCharInfoEvent evt)
        {
            // Passes "home" and the current card uid to the finale scene.
            SingletonBase<SceneManager>.Instance.SwitchScene("finale", "home", _curUid);
        }

        void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
        {
            var charInfoPanel = SingletonBase<PanelManager>.Instance.GetPanel("panel_char_card_info")
                as PanelCharInfo;
            // ESC closes the info view first, through the same leaving tween as the back button;
            // only when that view is inactive does ESC close the grid panel.
            if (null != charInfoPanel && charInfoPanel.IsActive)
            {
                charInfoPanel.PlayTweenGroup(PanelCharInfoTweenGroup.Leaving, true);
                return;
            }

            var charsPanel = SingletonBase<PanelManager>.Instance.GetPanel("panel_char_cards")
                as PanelCharacterCards;
            if (null != charsPanel && charsPanel.IsActive)
            {
                charsPanel.ClosePanel();
            }
        }

        // ==========
        // 委派函式
        // ==========

        void CbBuildAvgChar(CharCtrl charCtrl, CharException charException, params object[] args)
        {
            // A build error is only logged as a warning, and the method goes on to use whatever
            // charCtrl it was given.
            if (null != charException)
            {
                Log.Warn(charException.Message);
            }

            if (null != charCtrl)
            {
                // 調整新建角色的位置
                charCtrl.transform.parent = _alanPosition;
                charCtrl.transform.localPosition = new Vector3(0, 0);
                charCtrl.transform.localRotation = Quaternion.identity;
                charCtrl.transform.localScale = Vector3.one;
                charCtrl.gameObject.layer = _alanPosition.gameObject.layer;

                // 調整所有子物件 Layer
                for (int i = 0; i < charCtrl.transform.childCount; i++)
                {
                    GameObject child = charCtrl.transform.GetChild(i).gameObject;
                    child.layer = _alanPosition.gameObject.layer;
                }
            }
            // Stored even when null; OnSceneDisabled and the back-tween handler destroy the model
            // through this field.
            _charCtrl = charCtrl;
            var cards = SingletonBase<Player>.Instance.PlayerCharacterCards;
            var clothID = cards[_curUid].Clothes;
            var clothTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ClothDesignTable>();
            ClothDesignData clothData = clothTable.GetDesignData(clothID);
            if (null == clothData)
            {
                return;
            }
            // The cloth row is looked up again from _curUid, and its texture replaces the Body
            // material with the flag true as given.
            _charCtrl.AlterMainMaterial(CharPartType.Body, clothData.cloth, true); // 換上衣服
        }

        // ==========
        // 進場
        // ==========

        IEnumerator PreDoWhenEnable()
        {
            // On the first enable, the card data request and both panel loads start together; the
            // data result is checked before waiting on the panels.
            if (!_init)
            {
                var req = SingletonBase<Player>.Instance.PlayerCharacterCards.RequestInitData();
                var cardPanelReq = SingletonBase<PanelManager>.Instance.LoadPanel("panel_char_cards", _centerAnchor.transform);
                var infopanelReq = SingletonBase<PanelManager>.Instance.LoadPanel("panel_char_card_info", _centerAnchor.transform);
                while (!req.IsDone)
                {
                    yield return null;
                }
                // On a timeout, shows the connection message, returns to init and stops the
                // coroutine.
                if (req.TimeOut)
                {
                    SingletonBase<SceneGlobal>.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                    yield break;
                }
                // An error ends the scene only if the card component is not ready; otherwise
                // loading goes on with the data it already has.
                if (null != req.Error && !SingletonBase<Player>.Instance.PlayerCharacterCards.IsReady)
                {
                    IsDone = true;
                    Log.Error("{0}", req.Error);
                    yield break;
                }
                while (!cardPanelReq.IsDone)
                {
                    yield return null;
                }
                while (!infopanelReq.IsDone)
                {
                    yield return null;
                }
            }
            // Progress rises by 0.6 after loading and by 0.4 after setup, reaching 1.0 in total.
            Progress += 0.6f;

            // 添加事件處理
            var panelCardInfo = SingletonBase<PanelManager>.Instance.GetPanel("panel_char_card_info") as PanelCharInfo;
            panelCardInfo.Event.AddListener(PanelCharInfoEventType.BACK_ON_CLICK, PanelCardsInfoBackToPanelCharCards);
            panelCardInfo.Event.AddListener(PanelCharInfoEventType.FINALE_ON_CLICK, PanelCardsInfoClickToShowFinale);
            panelCardInfo.Event.AddListener(PanelCharInfoEventType.PLAY_TWEEN_FINISHED, PanelCardsInfoBackTweenFinish);
            // The ESC listener is added on every enable and removed in OnSceneDisabled.
            SingletonBase<SceneGlobal>.Instance.Event.AddListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);

            InitPanelCharCardsData();

            // Opens the detail view directly when a uid was set through SetCardUid.
            if (!_curUid.Equals(string.Empty))
            {
                SetPanelCharCardInfo();
            }
            Progress += 0.4f;
            // Resets the periodic timer, so the first send in OnSceneUpdate comes 60 seconds after
            // entering.
            _checkTime = Time.realtimeSinceStartup;

            if (!_init)
            {
                _init = true;
            }
        }
    }
}
