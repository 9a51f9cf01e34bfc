/*
 * Presents the outcome of a gacha pull and lets the player pull again from the same screen. Eleven
 * icon slots are built once from one template. PlayerShop.gachaItem supplies each slot's item id,
 * and PlayerShop.gachaNumber decides how many slots and which top and end positions are used.
 * ShowResult flies and fades the icons and raises OPEN_ICON_ITEM_DONE a second after the last one,
 * and ShowGachaItemCard opens one detail card per call. SkipGacha instead drops the icons at their
 * end positions and lets AutoOpenCard open every card on a timer, then shows the back and pick
 * buttons and raises OPEN_CARD_DONE. The pick buttons check backpack space and currency, ask for
 * confirmation, and on confirm send a gacha request through PlayerShop and watch it for a timeout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using Game.Scene.Global;
using Game.Backpack.Stash;
using Game.Core.Common;
using Game.Core.Audio;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Form;
using Game.Core.Gui.Component;
using Game.Core.Gui.Panel;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play.Shop;
using Game.Core.Scene;
using Game.Gui.Component;

using TitanUtil;

namespace Game.Gui.Panel
{
    public class PanelGacha : PanelBase
    {
        /// <summary>
        /// Panel-level notifications: GACHA_ON_CLICK from the click area, OPEN_ICON_ITEM_DONE,
        /// OPEN_CARD_DONE and TURN_BACKPACK. The dispatcher is created in OnPanelAwake, so
        /// listeners can only attach after that.
        /// </summary>
        public EventDispatcher<PanelGachaEvent> Event { get; private set; }

        [SerializeField] private UIButton backButton;
        [SerializeField] private UIButton skipButton;

        [SerializeField] private UIButton pick1Button;
        [SerializeField] private UIButton pick10Button;
        [SerializeField] private UILabel pick1Coin;
        [SerializeField] private UILabel pick10Coin;
        [SerializeField] private UISprite pick1Sprite;
        [SerializeField] private UISprite pick10Sprite;

        [SerializeField] private GameObject iconItemParent;
        [SerializeField] private GameObject iconItem;
        [SerializeField] private GameObject resultCenter;
        [SerializeField] private GameObject resultBgPick1;
        [SerializeField] private GameObject resultBgPick10;

        [SerializeField] private GameObject position;
        /// <summary>
        /// Index 0 is the slot for a single pull; pull i of a 10 or 11 pull uses index i + 1.
        /// ResetTopPos lays these out.
        /// </summary>
        [SerializeField] private Transform[] topPos;
        /// <summary>
        /// Same indexing as topPos: endPos[0] for a single pull, endPos[i + 1] for pull i
        /// otherwise. OpenCard also uses these as the card's tween origin.
        /// </summary>
        [SerializeField] private Transform[] endPos;

        [SerializeField] private GameObject card;

        [SerializeField] private GameObject _clickArea;

        [SerializeField] private AudioClip _audioFly;
        [SerializeField] private AudioClip _auidoOpenCard;

        /// <summary>
        /// Eleven slots per array, one per result. Index 10 is the template object itself, and the
        /// other ten are clones of it.
        /// </summary>
        private GameObject[] _iconSet = new GameObject[11];
        private GameObject[] _iconGolds = new GameObject[11];
        private GameObject[] _iconPurples = new GameObject[11];
        private ItemIcon[] _iconItemicons = new ItemIcon[11];

        private TweenAlpha[] _taIconGolds = new TweenAlpha[11];
        private TweenAlpha[] _taIconPurples = new TweenAlpha[11];
        private TweenAlpha[] _taIconWhites = new TweenAlpha[11];
        private TweenAlpha[] _taIconItemIcons = new TweenAlpha[11];

        private TweenTransform[] _ttIcon = new TweenTransform[11];
        private TweenTransform[] _ttTopPos;

        private Transform _start;
        private GameObject _cardGold;
        private GameObject _cardPurple;
        /// <summary>
        /// Filled in OpenCard in this order: name, cost, attack, hit, dodge, luck.
        /// </summary>
        private UILabel[] _cardLabel = new UILabel[6];
        private ItemIcon _cardItemIcon;
        private TweenTransform _ttCard;

        /// <summary>
        /// Index into gachaItem of the next card to open on the sequential paths. LongPressOpenCard
        /// overwrites it with the pressed slot's index.
        /// </summary>
        private int _nowOpenCard;
        /// <summary>
        /// Becomes true only when AutoOpenCard finishes and is cleared by Reset. Long press opening
        /// and tap-to-close both do nothing while it is false.
        /// </summary>
        private bool _openCardDone;
        /// <summary>
        /// True while a card opened by long press is showing, so the next touch closes it instead
        /// of another long press opening one.
        /// </summary>
        private bool _clickCard;
        /// <summary>
        /// Keyed by UIPlayTween.tweenGroup. Only the first component found for each group is kept.
        /// </summary>
        private Dictionary<int, UIPlayTween> _uiTweens;

        #region 外部參考
        private MallDesignTable _mallDesignTbl;
        private ItemDesignTable _iTbl;
        private Play.Player _player;
        private SceneManager _sceneManager;
        private SceneGlobal _sceneGlobal;
        /// <summary>
        /// Set when the confirmation notice is opened and cleared by ClosePickupMenu. While it is
        /// set, both pick buttons and Esc are ignored.
        /// </summary>
        private bool _showPickupMenu;
        private PickupType _nowPickupType;
        /// <summary>
        /// The atlas pick1Sprite had at awake. SetPickupInfo puts it back before naming a coin
        /// sprite when no ticket is held.
        /// </summary>
        private UIAtlas _oriAtlas;
        #endregion

        protected override void OnPanelAwake()
        {
            // InitIconItem and InitTweens fill the arrays that Reset later walks, so they must run
            // before OnPanelStart. The atlas is captured here, before SetPickupInfo can attach
            // AssignAtlasCtrl to the sprite.
            Event = new EventDispatcher<PanelGachaEvent>();
            InitInstance();
            InitIconItem();
            InitTweens();
            _oriAtlas = pick1Sprite.atlas;
        }

        protected override void OnPanelStart()
        {
            // InitUiTweens must come before anything plays a group tween. Reset runs last so the
            // panel starts with hidden slots and only the skip button shown.
            InitCard();
            InitUiTweens();
            AddEvent();
            Reset();
        }

        protected override void OnPanelUpdate()
        {
            // Polled every frame for any touch. ClickCloseCard ignores it unless a long-pressed
            // card is open.
            if (GameInputHelper.IsTouchDown(0))
            {
                ClickCloseCard();
            }
        }

        protected override void OnPanelEnable()
        {
            // Reset on every enable so a reopened panel starts from hidden slots, rewound tweens
            // and fresh pick prices.
            Reset();

            // The Esc handler is attached only while the panel is enabled; OnPanelDisable removes
            // it.
            SceneGlobal.Instance.Event.AddListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
        }

        protected override void OnPanelDisable()
        {
            SceneGlobal.Instance.Event.RemoveListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
        }

        protected override void OnPanelDestroy()
        {
            _player = null;
            _iTbl = null;
            _mallDesignTbl = null;
            _sceneGlobal = null;
            _oriAtlas = null;
        }

        private void InitInstance()
        {
            // Cached once at awake. OnPanelDestroy clears most of these.
            _player = Play.Player.Instance;
            _mallDesignTbl = DesignTableManager.Instance.GetDesignTable<MallDesignTable>();
            _iTbl = DesignTableManager.Instance.GetDesignTable<ItemDesignTable>();
            _sceneManager = SceneManager.Instance;
            _sceneGlobal = SceneGlobal.Instance;
        }

        private void InitIconItem()
        {
            // Slots 0–9 are fresh clones and slot 10 is the template itself, giving 11 slots from
            // one prefab object. Clones have no parent until Reset moves every slot under
            // iconItemParent.
            for (int i = 0; i < 11; i++)
            {
                if (i == 10)
                {
                    _iconSet[i] = iconItem;
                }
                else
                {
                    _iconSet[i] = Instantiate(iconItem) as GameObject;
                }
                _iconSet[i].name = "iconItem" + i;
                // Each slot's first child holds the purple frame at 0, the gold frame at 1, the
                // white overlay at 2 and an ItemIcon. Each of these carries a TweenAlpha used for
                // the reveal.
                _iconPurples[i] = _iconSet[i].transform.GetChild(0).GetChild(0).gameObject;
                _iconGolds[i] = _iconSet[i].transform.GetChild(0).GetChild(1).gameObject;
                _iconItemicons[i] = _iconSet[i].transform.GetChild(0).GetComponentInChildren<ItemIcon>();
                _taIconPurples[i] = _iconPurples[i].GetComponent<TweenAlpha>();
                _taIconGolds[i] = _iconGolds[i].GetComponent<TweenAlpha>();
                _taIconWhites[i] = _iconSet[i].transform.GetChild(0).GetChild(2).GetComponent<TweenAlpha>();
                _taIconItemIcons[i] = _iconItemicons[i].gameObject.GetComponent<TweenAlpha>();
                _ttIcon[i] = _iconSet[i].GetComponent<TweenTransform>();
            }
            // The first child of position is the fixed origin that GetGachaCard flies icons from.
            _start = position.transform.GetChild(0).transform;
            // Taps on the click area are only forwarded as GACHA_ON_CLICK; the panel itself does
            // nothing else with them.
            _clickArea.gameObject.GetAddComponent<UIEventListener>().onClick = Hit;
        }

        private void InitTweens()
        {
            // One TweenTransform per topPos entry, at the same index, so ShowResult can enable the
            // tween for a position by index.
            _ttTopPos = new TweenTransform[topPos.Length];
            for (int i = 0; i < topPos.Length; i++)
            {
                _ttTopPos[i] = topPos[i].GetComponent<TweenTransform>();
            }
        }

        private void InitCard()
        {
            // Card
            _cardGold = card.transform.GetChild(0).GetChild(0).gameObject;
            // The card's first child holds the gold frame at 0 and the purple frame at 1. Its
            // child 3 holds the stat labels at 0 and 6–10, and its child 4 holds the ItemIcon.
            // Note the frame order is the reverse of the icon slots.
            _cardPurple = card.transform.GetChild(0).GetChild(1).gameObject;

            _cardLabel[0] = card.transform.GetChild(0).GetChild(3).GetChild(0).GetComponent<UILabel>();
            _cardLabel[1] = card.transform.GetChild(0).GetChild(3).GetChild(6).GetComponent<UILabel>();
            _cardLabel[2] = card.transform.GetChild(0).GetChild(3).GetChild(7).GetComponent<UILabel>();
            _cardLabel[3] = card.transform.GetChild(0).GetChild(3).GetChild(8).GetComponent<UILabel>();
            _cardLabel[4] = card.transform.GetChild(0).GetChild(3).GetChild(9).GetComponent<UILabel>();
            _cardLabel[5] = card.transform.GetChild(0).GetChild(3).GetChild(10).GetComponent<UILabel>();

            _cardItemIcon = card.transform.GetChild(0).GetChild(4).GetComponent<ItemIcon>();
            _ttCard = card.GetComponent<TweenTransform>();
        }

        private void InitUiTweens()
        {
            _uiTweens = new Dictionary<int, UIPlayTween>();
            UIPlayTween[] tweens = base.gameObject.GetComponentsInChildren<UIPlayTween>();
            foreach (UIPlayTween tween in tweens)
            {
                // A duplicate tween group keeps the first component found and only logs a warning.
                if (_uiTweens.ContainsKey(tween.tweenGroup) == true)
                {
                    Log.Warn("Multiple 'UIPlayTween' components have the same tween group {0}", tween.tweenGroup);
                    continue;
                }

                // Forces each group tween to restart from its beginning on every Play, so OpenCard
                // can replay GI for each card.
                tween.resetOnPlay = true;
                tween.resetIfDisabled = true;
                _uiTweens[tween.tweenGroup] = tween;
            }
        }

        private void Reset()
        {
            for (int i = 0; i < 11; i++)
            {
                // Every slot's flight tween is rewound and stopped, and the slot is reparented and
                // hidden, whether or not the last pull used it.
                _ttIcon[i].ResetToBeginning();
                _ttIcon[i].enabled = false;
                _iconSet[i].transform.parent = iconItemParent.transform;
                _iconSet[i].SetActive(false);
            }
            ResetTopPos();
            SetPickupInfo();
            ResetBtns();

            // Clearing both flags disables long press and tap-to-close until AutoOpenCard finishes
            // again.
            _clickCard = false;
            _openCardDone = false;
            resultCenter.SetActive(false);
            resultBgPick1.SetActive(false);
            resultBgPick10.SetActive(false);
            card.SetActive(false);
        }

        private void ResetBtns()
        {
            skipButton.gameObject.SetActive(true);
            backButton.gameObject.SetActive(false);
            pick1Button.gameObject.SetActive(false);
            pick10Button.gameObject.SetActive(false);
        }

        private void ResetTopPos()
        {
            for (int i = 0; i < topPos.Length; i++)
            {
                // Slot 0 is centred at x = 2. Slot i ≥ 1 sits at x = -623 + 125·(i − 1): i = 1
                // gives -623, i = 2 gives -498, and i = 11 gives 627, all at y = 390.
                if (i == 0)
                {
                    topPos[i].localPosition = new Vector3(2, 390, 0);
                }
                else
                {
                    topPos[i].localPosition = new Vector3(-623f + 125f * (i - 1), 390, 0);
                }
                // Every position is rotated -90° about z and scaled to 1. Its tween is rewound and
                // disabled so ShowResult's enabling plays from the start.
                topPos[i].localRotation = Quaternion.Euler(0, 0, -90f);
                topPos[i].localScale = Vector3.one;
                _ttTopPos[i].ResetToBeginning();
                _ttTopPos[i].enabled = false;
            }
        }

        private void SetPickupInfo()
        {
            // The held ticket is the first GachaTicket item whose design v1 equals the current
            // gacha's mall id.
            MallDesignData mallData = _mallDesignTbl.GetDesignData(_player.PlayerShop.gachaID);
            List<VrItem> tickets = _player.PlayerBackpack.GetItemListByCase(ItemCase.GachaTicket);
            VrItem find = null;
            for (int i = 0; i < tickets.Count; i++)
            {
                VrItem it = tickets[i];
                if (it.itemDesignData.v1 == mallData.id)
                {
                    find = it;
                    break;
                }
            }

            // Without a ticket, the single pull shows the currency coin and GetPrice. With a
            // ticket, it shows the ticket's icon and "x 1".
            if (find == null)
            {
                if (pick1Sprite.atlas != _oriAtlas)
                {
                    pick1Sprite.atlas = _oriAtlas;
                }
                pick1Sprite.spriteName = GetCoinSpriteName(mallData.currencyType);
                pick1Coin.text = "x " + mallData.GetPrice();
            }
            else
            {
                var action = pick1Sprite.gameObject.GetAddComponent<AssignAtlasCtrl>();
                action.SetIconAtlasById(find.itemDesignData.icon);
                pick1Coin.text = "x 1";
            }

            // The ten pull always shows the currency coin and GetPrice10, whatever tickets are
            // held.
            pick10Coin.text = "x " + mallData.GetPrice10();
            pick10Sprite.spriteName = GetCoinSpriteName(mallData.currencyType);
        }

        private string GetCoinSpriteName(int currencyType)
        {
            switch (currencyType)
            {
                // Gem and fan points both use the gold coin sprite, gold uses silver, and any
                // other type also falls back to the gold coin.
                case (int)Play.Currency.CurrencyType.Gem:
                    return "icon_coin_gold";
                case (int)Play.Currency.CurrencyType.Gold:
                    return "icon_coin_silver";
                case (int)Play.Currency.CurrencyType.FPoint:
                    return "icon_coin_gold";
                default:
                    return "icon_coin_gold";
            }
        }

        private void AddEvent()
        {
            // Each listener is assigned with =, so calling this again replaces the handler instead
            // of adding a second one.
            if (skipButton)
            {
                skipButton.gameObject.GetAddComponent<UIEventListener>().onClick = Skip;
            }

            if (backButton)
            {
                backButton.gameObject.GetAddComponent<UIEventListener>().onClick = Back;
            }

            if (pick1Button)
            {
                pick1Button.gameObject.GetAddComponent<UIEventListener>().onClick = PickOne;
            }

            if (pick10Button)
            {
                pick10Button.gameObject.GetAddComponent<UIEventListener>().onClick = PickTen;
            }
        }

        public void SkipGacha()
        {
            // setResultBG also hides the skip button.
            setResultBG();
            resultCenter.SetActive(true);
            int gachaTotalNum = _player.PlayerShop.gachaNumber;
            // Each slot's flight tween gets the same end transform as both from and to, so the
            // icon sits at its end position with no flight.
            for (int i = 0; i < gachaTotalNum; i++)
            {
                _ttIcon[i].ResetToBeginning();
                _ttIcon[i].from = GetGachaItemEndPos(i);
                _ttIcon[i].to = GetGachaItemEndPos(i);
                _ttIcon[i].enabled = true;
                // SetIconItem rewinds and disables the four fades. Enabling them on the lines
                // after it starts every fade at once; reversing the order would leave them
                // stopped.
                SetIconItem(i);
                _taIconPurples[i].enabled = true;
                _taIconGolds[i].enabled = true;
                _taIconWhites[i].enabled = true;
                _taIconItemIcons[i].enabled = true;
            }
            // Restarts from the first result so AutoOpenCard, which begins 0.3 s later, opens
            // every card in order.
            _nowOpenCard = 0;

            StartCoroutine(AutoOpenCard(0.3f));
        }

        private void Hit(GameObject go)
        {
            Event.Dispatch(PanelGachaEventType.GACHA_ON_CLICK, new PanelGachaEvent());
        }

        public void GetGachaCard(int count, Transform start)
        {
            // The flight starts at the _start field's transform, not at the start argument, and
            // ends at the slot's top position.
            _ttIcon[count].from = _start;
            _ttIcon[count].to = GetGachaItemPos(count);
            _ttIcon[count].enabled = true;
            SetIconItem(count);
        }

        private void SetIconItem(int count)
        {
            // Reads the result id for this slot from the shop's last pull.
            int id = _player.PlayerShop.gachaItem[count];
            _iconSet[count].SetActive(true);
            _iconItemicons[count].SetItemID(id);

            ItemDesignData temp = _iTbl.GetDesignData(id);
            // Items at SR rarity or above get the gold frame and the rest get purple; only one
            // frame is active.
            if (temp.rare >= (int)Backpack.ItemRare.SR)
            {
                _iconPurples[count].SetActive(false);
                _iconGolds[count].SetActive(true);
            }
            else
            {
                _iconPurples[count].SetActive(true);
                _iconGolds[count].SetActive(false);
            }

            // All four fades are rewound and disabled here, so whoever enables them later plays
            // them from the beginning.
            _taIconPurples[count].ResetToBeginning();
            _taIconPurples[count].enabled = false;

            _taIconGolds[count].ResetToBeginning();
            _taIconGolds[count].enabled = false;

            _taIconWhites[count].ResetToBeginning();
            _taIconWhites[count].enabled = false;

            _taIconItemIcons[count].ResetToBeginning();
            _taIconItemIcons[count].enabled = false;

            // Stores the slot index on the slot so LongPressOpenCard can map the pressed object
            // back to its result.
            CardInfo card = _iconSet[count].gameObject.GetAddComponent<CardInfo>();
            card.Card = count;

            UILongPress longPress = _iconSet[count].gameObject.GetAddComponent<UILongPress>();
            // With a duration of 0 the press fires without any hold time, and LongPressOpenCard
            // receives it.
            longPress.duration = 0f;
            longPress.Event.AddListener(UILongPressEvent.LONG_PRESS, LongPressOpenCard);
        }

        private Transform GetGachaItemPos(int count)
        {
            int gachaTotalNum = _player.PlayerShop.gachaNumber; // 本次gacha
            // Example: a total of 1 gives topPos[0]. With a total of 10, count 0 gives topPos[1]
            // and count 9 gives topPos[10]. Any other total sends every count to topPos[0].
            switch (gachaTotalNum)
            {
                case 1:
                    return topPos[0];
                case 10:
                case 11:
                    return topPos[count + 1];
                default:
                    return topPos[0];
            }
        }

        private Transform GetGachaItemEndPos(int count)
        {
            int gachaTotalNum = _player.PlayerShop.gachaNumber; // 本次gacha
            // Same mapping as GetGachaItemPos, applied to endPos.
            switch (gachaTotalNum)
            {
                case 1:
                    return endPos[0];
                case 10:
                case 11:
                    return endPos[count + 1];
                default:
                    return endPos[0];
            }
        }

        private void setResultBG()
        {
            // A total of 1 shows the single-pull background; any other total shows the ten-pull
            // one.
            if (_player.PlayerShop.gachaNumber == 1)
            {
                resultBgPick1.SetActive(true);
            }
            else
            {
                resultBgPick10.SetActive(true);
            }

            skipButton.gameObject.SetActive(false);
        }

        public void ShowResult()
        {
            _nowOpenCard = 0;
            setResultBG();
            resultCenter.SetActive(true);
            int gachaTotalNum = _player.PlayerShop.gachaNumber; // 本次gacha

            // For each result, the slot's top-position tween starts. The fly sound is scheduled
            // for that tween's delay, and the icon's fades begin when the tween finishes.
            for (int i = 0; i < gachaTotalNum; i++)
            {
                int index;
                if (gachaTotalNum == 1)
                {
                    index = 0;
                }
                else
                {
                    index = i + 1;
                }
                _ttTopPos[index].enabled = true;
                StartCoroutine(PlayFlySound(_ttTopPos[index].delay));

                // Copies i so each finish callback opens its own slot. The callbacks would
                // otherwise all see the shared loop variable's final value.
                int count = i;

                _ttTopPos[index].SetOnFinished(() =>
                {
                    OpenIconItem(count);
                });
            }
        }

        private void OpenIconItem(int count)
        {
            _taIconPurples[count].enabled = true;
            _taIconGolds[count].enabled = true;
            _taIconWhites[count].enabled = true;
            _taIconItemIcons[count].enabled = true;

            int gachaTotalNum = _player.PlayerShop.gachaNumber; // 本次gacha
            // Only the last slot starts the done timer; with 10 pulls that is count 9.
            if (count >= gachaTotalNum - 1)
            {
                StartCoroutine(DelayOpenIconItemDone());
            }
        }

        private IEnumerator DelayOpenIconItemDone()
        {
            // OPEN_ICON_ITEM_DONE is raised one second after the last slot's fades are enabled.
            yield return new WaitForSeconds(1f);

            Event.Dispatch(PanelGachaEventType.OPEN_ICON_ITEM_DONE, new PanelGachaEvent());
        }

        public bool ShowGachaItemCard()
        {
            int gachaTotalNum = _player.PlayerShop.gachaNumber; // 本次gacha
            // Returns true once every result has been shown, without opening anything. Example
            // with one pull: the first call opens card 0 and returns false, and the second call
            // returns true.
            if (_nowOpenCard >= gachaTotalNum)
            {
                return true;
            }
            OpenCard();
            _nowOpenCard += 1;
            return false;
        }

        // 將每個物品資訊展開
        private void OpenCard()
        {
            // Shows the detail card for result _nowOpenCard. The card tweens out from that
            // result's end position, replays the GI group tween, and fills the icon, name, stats
            // and rarity frame.
            int gachaTotalNum = _player.PlayerShop.gachaNumber; // 本次gacha
            // Matches the endPos layout where pull i uses endPos[i + 1].
            int endId = _nowOpenCard + 1;
            // 若是只抽一個
            if (_nowOpenCard == 0)
            {
                if (gachaTotalNum == 1)
                {
                    // A single pull's only icon rests at endPos[0], so the card starts there.
                    endId = 0;
                }
            }

            card.SetActive(true);
            GameObject endObj = endPos[endId].gameObject;
            _ttCard.from = endObj.transform;
            if (_uiTweens[GachaTween.GI])
            {
                _uiTweens[GachaTween.GI].Play(true);
            }

            int itemId = _player.PlayerShop.gachaItem[_nowOpenCard];
            _cardItemIcon.SetItemID(itemId);
            ItemDesignData temp = _iTbl.GetDesignData(itemId);
            _cardLabel[0].text = temp.name;
            _cardLabel[1].text = NumToString(temp.cost);
            _cardLabel[2].text = NumToString(temp.attack);
            _cardLabel[3].text = NumToString(temp.hit);
            _cardLabel[4].text = NumToString(temp.dodge);
            _cardLabel[5].text = NumToString(temp.luck);
            if (temp.rare >= (int)Backpack.ItemRare.SR)
            {
                _cardGold.SetActive(true);
                _cardPurple.SetActive(false);
            }
            else
            {
                _cardGold.SetActive(false);
                _cardPurple.SetActive(true);
            }
        }

        /// <summary>
        /// A zero stat is shown as "-"; for example, attack 0 shows "-" and attack 12 shows "12".
        /// </summary>
        private string NumToString(int num)
        {
            if (num == 0)
            {
                return "-";
            }
            return num.ToString();
        }

        public void CloseCard()
        {
            card.SetActive(false);
        }

        public IEnumerator AutoOpenCard(float delay)
        {
            // Opens the remaining cards one every 0.6 s. With a 0.3 s delay and 10 results, card 0
            // opens at 0.3 s and card 9 at 5.7 s, and the loop ends at 6.3 s.
            yield return new WaitForSeconds(delay);
            // The total is read once, after the initial wait.
            int totalGacha = _player.PlayerShop.gachaNumber; // 本次gacha

            while (true)
            {
                if (_nowOpenCard >= totalGacha)
                {
                    break;
                }
                OpenCard();
                if (_auidoOpenCard != null)
                {
                    PlaySound(_auidoOpenCard);
                }
                _nowOpenCard += 1;
                yield return new WaitForSeconds(0.6f);
            }
            // Only this path sets _openCardDone, which enables long press viewing. The last card
            // is then closed, the achievement hint shown, and OPEN_CARD_DONE raised.
            _openCardDone = true;
            ShowBackBtn();
            CloseCard();

            SceneGlobal.Instance.ShowAchievementHint();

            Event.Dispatch(PanelGachaEventType.OPEN_CARD_DONE, new PanelGachaEvent());
        }

        private void LongPressOpenCard(UILongPressEvent evt)
        {
            // Ignored until AutoOpenCard has finished, or while a long-pressed card is already
            // showing.
            if (_openCardDone == false)
            {
                return;
            }
            if (_clickCard == true)
            {
                return;
            }
            GameObject temp = evt.target;
            if (temp == null)
            {
                return;
            }

            // The index comes from the CardInfo that SetIconItem put on each slot.
            CardInfo card = temp.GetComponent<CardInfo>();
            _nowOpenCard = card.Card;

            OpenCard();
            // Marks the card as opened by press so the next touch down in OnPanelUpdate closes it.
            _clickCard = true;
        }

        private void ClickCloseCard()
        {
            // Does nothing unless all cards have been auto-opened and one was then reopened by
            // long press.
            if (_openCardDone == false)
            {
                return;
            }

            if (_clickCard == false)
            {
                return;
            }
            CloseCard();
            _clickCard = false;
        }

        private void ShowBackBtn()
        {
            // In the tutorial this also triggers the GachaEnd step.
            if (SceneGlobal.Instance.IsInTutorial() == true)
            {
                SceneGlobal.Instance.DoSpecificTutorial(Scene.SubScene.TutorialStep.GachaEnd);
            }

            // Swaps the skip button for the back and both pick buttons, then plays the Once group
            // tween.
            skipButton.gameObject.SetActive(false);

            backButton.gameObject.SetActive(true);
            pick1Button.gameObject.SetActive(true);
            pick10Button.gameObject.SetActive(true);

            if (_uiTweens[GachaTween.Once])
            {
                _uiTweens[GachaTween.Once].Play(true);
            }
        }

        private void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
        {
            // Esc is ignored until the back button is visible, while a pick confirmation is open,
            // and during the tutorial.
            if (backButton.gameObject.activeSelf == false)
            {
                return;
            }

            if (_showPickupMenu == true)
            {
                return;
            }

            if (SceneGlobal.Instance.IsInTutorial() == true)
            {
                return;
            }

            // The global key input lock is held only while Back dispatches CLOSE_GACHA.
            SceneGlobal.Instance.InputKey.Lock = true;

            Back(null);

            SceneGlobal.Instance.InputKey.Lock = false;
        }

        #region Event
        private void Skip(GameObject o)
        {
            // Only raises SKIP_GACHA on the shop's dispatcher; the panel's own skip animation
            // lives in SkipGacha.
            _player.PlayerShop.Event.Dispatch(ShopEventType.SKIP_GACHA, new ShopEvent());
        }

        private void Back(GameObject o)
        {
            _player.PlayerShop.Event.Dispatch(ShopEventType.CLOSE_GACHA, new ShopEvent());
        }

        private void PickOne(GameObject pickup)
        {
            // Checked first, so a full backpack aborts the pull before the price is looked at.
            if (CheckBackpackIsFull() == true)
            { 
                return; 
            }

            if (_showPickupMenu == true)
            {
                return;
            }

            // Stored before the checks because ConfirmPickup later reads it to choose which pull
            // to send.
            _nowPickupType = PickupType.One;

            int gachaId = _player.PlayerShop.gachaID;

            MallDesignData mallData = _mallDesignTbl.GetDesignData(gachaId);
            int cost = mallData.GetPrice();
            if (CheckPickupMoney(mallData, cost) == false)
            {
                return;
            }

            int currencyType = mallData.currencyType;

            // dropID3 is passed as the gift drop id that selects the confirmation text.
            OpenGachaMenu(gachaId, cost, currencyType, mallData.dropID3);
        }

        private void PickTen(GameObject pickup)
        {
            if (CheckBackpackIsFull() == true)
            {
                return;
            }

            if (_showPickupMenu == true)
            {
                return;
            }

            _nowPickupType = PickupType.Ten;

            int gachaId = _player.PlayerShop.gachaID;

            MallDesignData mallData = _mallDesignTbl.GetDesignData(gachaId);
            // The ten pull differs from PickOne only in its type and in charging GetPrice10.
            int cost = mallData.GetPrice10();
            if (CheckPickupMoney(mallData, cost) == false)
            {
                return;
            }

            int currencyType = mallData.currencyType;

            OpenGachaMenu(gachaId, cost, currencyType, mallData.dropID3);
        }

        /// <summary>
        /// A null row fails with no message. A balance equal to the cost is enough: 300 against a
        /// cost of 300 passes. A shortfall shows GachaFailMsg with NotEnoughMoney and clears the
        /// pick state on close through CancelPickup.
        /// </summary>
        private bool CheckPickupMoney(MallDesignData data, long money)
        {
            if (data == null)
            {
                return false;
            }

            int currencyType = data.currencyType;
            long balance = _player.PlayerCurrency.Balance((Play.Currency.CurrencyType)currencyType);

            if (balance >= money)
            {
                return true;
            }

            if (_sceneGlobal != null)
            {
                _sceneGlobal.ShowErrorMsg(SysMsgID.GachaFailMsg, CancelPickup, ShopGachaErrno.NotEnoughMoney.ToString());
            }

            return false;
        }

        private bool CheckBackpackIsFull()
        {
            // Returns true whenever equipment storage is full, even when the player is offered
            // more space, so the pull is always abandoned. Extending goes through EnsureSpace;
            // otherwise only an overflow message is shown.
            if (_player.PlayerBackpack.EquipmentIsFull() == true)
            {
                if (_sceneGlobal.Backpack.IsExtendible() == true)
                {
                    System.Action<SceneGlobalBackpack.EnsureSpaceResult, object[]> callback = new System.Action<SceneGlobalBackpack.EnsureSpaceResult, object[]>((SceneGlobalBackpack.EnsureSpaceResult result, object[] args) =>
                    {
                        // Only the GoBackpack choice raises TURN_BACKPACK; other results just
                        // leave the pull cancelled.
                        if (result == SceneGlobalBackpack.EnsureSpaceResult.GoBackpack)
                        {
                            Event.Dispatch(PanelGachaEventType.TURN_BACKPACK, new PanelGachaEvent());
                        }
                    });
                    _sceneGlobal.Backpack.EnsureSpace(callback);
                }
                else if (_sceneGlobal != null)
                {
                    _sceneGlobal.ShowInfoMsg(SysMsgID.BackpackOverflow);
                }
                return true;
            }
            return false;
        }

        private void OpenGachaMenu(int pickup, int cost, int currencyType, int gift_drop_id)
        {
            // Without a scene manager no notice is shown and _showPickupMenu stays unchanged.
            if (!_sceneManager)
            {
                return;
            }

            // The gem message is the default, so a currency other than gem or gold, such as
            // FPoint, keeps it in every branch.
            SysMsgID msgID = SysMsgID.GachaMsgGem;

            if (_nowPickupType == PickupType.One)
            {
                if (currencyType == (int)Play.Currency.CurrencyType.Gem)
                {
                    msgID = SysMsgID.GachaMsgGem;
                }
                else if (currencyType == (int)Play.Currency.CurrencyType.Gold)
                {
                    msgID = SysMsgID.GachaMsgGold;
                }
            }
            else if (_nowPickupType == PickupType.Ten)
            {
                // A ten pull with a positive gift drop id uses the with-gift wording; otherwise it
                // uses the same texts as a single pull.
                if (gift_drop_id > 0)
                {
                    if (currencyType == (int)Play.Currency.CurrencyType.Gem)
                    {
                        msgID = SysMsgID.GachaMsgWithGiftGem;
                    }
                    else if (currencyType == (int)Play.Currency.CurrencyType.Gold)
                    {
                        msgID = SysMsgID.GachaMsgWithGiftGold;
                    }
                }
                else
                {
                    if (currencyType == (int)Play.Currency.CurrencyType.Gem)
                    {
                        msgID = SysMsgID.GachaMsgGem;
                    }
                    else if (currencyType == (int)Play.Currency.CurrencyType.Gold)
                    {
                        msgID = SysMsgID.GachaMsgGold;
                    }
                }
            }

            if (_sceneGlobal != null)
            {
                _sceneGlobal.ShowNoticeMsg(msgID, ConfirmPickup, CancelPickup, cost);
            }

            // Blocks further picks and Esc until the notice closes through ConfirmPickup or
            // CancelPickup.
            _showPickupMenu = true;
        }

        private void CancelPickup()
        {
            ClosePickupMenu();
        }

        private void ClosePickupMenu()
        {
            // Turns off the scene global collider and clears the flag that blocks further picks.
            if (_sceneGlobal)
            {
                _sceneGlobal.SetColliderEnable(false);
            }
            _showPickupMenu = false;
        }

        private void ConfirmPickup()
        {
            // The menu is closed before the request is sent, so the pick buttons are usable again
            // while it is in flight.
            ClosePickupMenu();

            var req = _player.PlayerShop.SendGachaReq(_player.PlayerShop.gachaID, _nowPickupType);
            // The coroutine only handles a timeout; nothing in this panel reacts to a successful
            // reply.
            StartCoroutine(WaitShopRpcReq(req));
        }

        // Play Sound
        private void PlaySound(AudioClip audio)
        {
            // Each clip plays as a one-shot on an AudioSource attached to the audio listener's
            // object, at the SFX volume setting. Nothing plays if there is no listener.
            float vol = ClientPrefs.VolumeSfx * 1f;
            if (AudioCtrl.GetListener() != null)
            {
                AudioSource auSrc = AudioCtrl.GetListener().GetAddComponent<AudioSource>();
                auSrc.PlayOneShot(audio, vol);
            }
        }

        IEnumerator PlayFlySound(float delay)
        {
            // ShowResult passes each top tween's delay, so the fly sound starts when that slot's
            // flight begins.
            yield return new WaitForSeconds(delay);
            if (_audioFly != null)
            {
                PlaySound(_audioFly);
            }
        }        
        #endregion

        private IEnumerator WaitShopRpcReq(ShopRpcReq req)
        {
            if (req == null)
            {
                yield break;
            }

            // Polls once per frame until the request reports done.
            while (!req.IsDone)
            {
                yield return null;
            }
            if (req.TimeOut)
            {
                // A timed-out request shows the connection timeout message and returns to the
                // initial scene.
                SceneGlobal.Instance.ShowConnectingTimeOutMsgAndReturnInit();
                yield break;
            }
        }
    }
}
