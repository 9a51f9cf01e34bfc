/*
 * Shows three character value cards, one per ValueType, and reports choices through its Event
 * dispatcher. OnPanelAwake gives the card at array index i the type i, so the array order must
 * follow Raw, Equipment, All. Callers set the face, rank icon and title on every card at once, and
 * set one card's battle or basic values by its type. Tapping a card toggles it between its face
 * with battle values and its basic values. The select button dispatches CLICK_STORE_BTN with the
 * card's type, and the back button closes the panel and dispatches CLICK_BACK_BTN.
 */
using System;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui;
using Game.Core.Gui.Component;
using Game.Core.Gui.Panel;
using Game.Gui.Component;
using Game.Play.Attrs;
using Game.Play.CommonInfo;
using UnityEngine;

namespace Game.Gui.Panel
{ 
	public class PanelCharCardsValueSelect : PanelBase 
	{
        #region ---属性 ---

        /// <summary>
        /// Also used as the index into _cardValueUI: Raw is 0, Equipment 1 and All 2.
        /// </summary>
        public enum ValueType
        {
            Raw = 0,
            Equipment,
            All,
        }
        #endregion
        #region --- 域 ---
        [SerializeField]
        private UIButton _backBtn;
        private UIPlayTween _playTween;
        /// <summary>
        /// Indexed by ValueType, so it needs one entry for each of the three values.
        /// </summary>
        [SerializeField]
        private CardValueUI[] _cardValueUI = new CardValueUI[3];
        #endregion
        #region --- 构造函数 ---
        public PanelCharCardsValueSelect()
        {
        }

        #endregion
        #region --- 属性 ---

        public EventDispatcher<PanelCharCardsValueSelectEvent> Event { get; private set; }

        #endregion
        #region --- 功能函数 ---

        public void SetCgFaceAndRank(string atlasName, string spriteName, int rankID, string tittle)
        {
            for (int i = 0; i < _cardValueUI.Length; i++)
            {
                _cardValueUI[i].SetFace(atlasName, spriteName);
                _cardValueUI[i].SetRankIcon(rankID);
                _cardValueUI[i].SetTittle(tittle);
            }
        }

        /// <summary>
        /// Each battle component looks up its own attribute type in attrs, so only attributes that
        /// have a component on the card are shown.
        /// </summary>
        public void SetBattleAttrComponentsValue(ValueType type, BattleAttrs attrs)
        {
            var idx = (int) type;
            var cardUI = _cardValueUI[idx];
            for (int i = 0; i < cardUI.BattleAttrs.Length; i++)
            {
                var value =  attrs[cardUI.BattleAttrs[i].Type];
                cardUI.BattleAttrs[i].SetValue(value);
            }
        }

        public void SetBasicAttrComponentsValue(ValueType type, BasicAttrs attrs)
        {
            var idx = (int) type;
            var cardUI = _cardValueUI[idx];
            for (int i = 0; i < cardUI.BasicAttrs.Length; i++)
            {
                var value = attrs[cardUI.BasicAttrs[i].Type];
                cardUI.BasicAttrs[i].SetValue(value);
            }
        }

        /// <summary>
        /// Plays the close tween group forward and deactivates the panel through a one-shot
        /// callback.
        /// </summary>
        public void ClosePanel()
        {
            _playTween.tweenGroup = (int)PanelPlayTweenGroup.CloseTween;

            EventDelegate.Add(_playTween.onFinished, () =>
            {
                SetActive(false);
            }, true);

            _playTween.Play(true);
        }

        #endregion
        #region --- 内部实现 ---

        protected override void OnPanelAwake()
        {
            for (int i = 0; i < _cardValueUI.Length; i++)
            {
                _cardValueUI[i].InitUI((ValueType) i);
                _cardValueUI[i].onClickBtn = OnClickSelectBtn;
                _cardValueUI[i].onClickCard = OnClickCard;
            }
            EventDelegate.Add(_backBtn.onClick, OnClickBackBtn);

            Event = new EventDispatcher<PanelCharCardsValueSelectEvent>();

             _playTween = gameObject.GetAddComponent<UIPlayTween>();
	        _playTween.includeChildren = true;
	        _playTween.resetOnPlay = true;
	        _playTween.playDirection = AnimationOrTween.Direction.Forward;
        }
        protected override void OnPanelStart()
        {
        }
        
        protected override void OnPanelUpdate()
        {
        }
        /// <summary>
        /// Every card returns to its default face before the open tween, so a card left showing
        /// basic values does not reopen that way.
        /// </summary>
        protected override void OnPanelEnable()
        {
            for (int i = 0; i < _cardValueUI.Length; i++)
            {
                _cardValueUI[i].ShowDefault();
            }

            _playTween.tweenGroup = (int)PanelPlayTweenGroup.OpenTween;

            EventDelegate.Add(_playTween.onFinished, () =>
            {
                Event.Dispatch(PanelCharCardsValueSelectEventType.ENTER_DONE);    
            },true);

            _playTween.Play(true);
        }
        protected override void OnPanelDisable()
        {
        }
        protected override void OnPanelDestroy()
        {
            Event = null;
        }

        /// <summary>
        /// Toggles the tapped card from its current state: default goes to basic values, and basic
        /// values go back to default.
        /// </summary>
        private void OnClickCard(ValueType type)
        {
            var isDefault = _cardValueUI[(int)type].IsShowDefault;
            if (isDefault)
            {
                _cardValueUI[(int) type].ShowBasicAttrs();
            }
            else
            {
                _cardValueUI[(int) type].ShowDefault();
            }
        }

        private void OnClickSelectBtn(ValueType type)
        {
            Event.Dispatch(PanelCharCardsValueSelectEventType.CLICK_STORE_BTN, new PanelCharCardsValueSelectEvent(type));
        }

        /// <summary>
        /// The close starts before the dispatch, so listeners see the panel already closing.
        /// </summary>
        private void OnClickBackBtn()
        {
            ClosePanel();
            Event.Dispatch(PanelCharCardsValueSelectEventType.CLICK_BACK_BTN);
        }

        #endregion
    }

    /// <summary>
    /// One card. The face and battle values show by default, the basic values show when toggled,
    /// and ShowDefault and ShowBasicAttrs switch all three parts together.
    /// </summary>
    [Serializable]
    internal class CardValueUI
    {
        public  delegate void OnClickCard(PanelCharCardsValueSelect.ValueType type);
        public delegate void OnClickBtn(PanelCharCardsValueSelect.ValueType type);

        public OnClickCard onClickCard;
        public OnClickBtn onClickBtn;

        [SerializeField]
        private UIButton _selectBtn;
        [SerializeField]
        private UnityEngine.GameObject _selectGo;

        [SerializeField]
        private UnityEngine.GameObject _faceGo;
        [SerializeField]
        private UnityEngine.GameObject _batValueGo;
        [SerializeField]
        private UnityEngine.GameObject _basicValueGo;

        [SerializeField]
        private UISprite _cgSprite;
        [SerializeField]
        private UISprite _rankSprite;
        [SerializeField]
        private UILabel _tittleLabel;

        private  PanelCharCardsValueSelect.ValueType _type;
        private BattleAttrComponent[] _batAttrs;
        private BasicAttrComponent[] _basicAttrs;
        private AssignAtlasCtrl _cgAssignCtrl;
        private AssignAtlasCtrl _rankAssignCtrl;

        #region --- 属性 ---

        public BattleAttrComponent[] BattleAttrs
        {
            get
            {
                return _batAttrs;
            }
        }

        public BasicAttrComponent[] BasicAttrs
        {
            get
            {
                return _basicAttrs;
            }
        }

        /// <summary>
        /// Read from activeInHierarchy, so it is also true whenever any parent of the basic-values
        /// object is inactive.
        /// </summary>
        public bool IsShowDefault
        {
            get
            {
                return !_basicValueGo.activeInHierarchy;
            }
        }

        #endregion

        public void InitUI(PanelCharCardsValueSelect.ValueType type)
        {
            _type = type;
            _cgAssignCtrl = _cgSprite.gameObject.GetAddComponent<AssignAtlasCtrl>();
            _rankAssignCtrl = _rankSprite.gameObject.GetAddComponent<AssignAtlasCtrl>();
            // Gathered once, inactive children included, so the basic values hidden by default are
            // still found.
            _batAttrs = _batValueGo.GetComponentsInChildren<BattleAttrComponent>(true);
            _basicAttrs = _basicValueGo.GetComponentsInChildren<BasicAttrComponent>(true);

            EventDelegate.Add(_selectBtn.onClick, ClickSelectBtn);
            // The card area and the select button have separate callbacks: the area toggles the
            // card, and the button reports a choice.
            UJUIEventListener.Get(_selectGo).onClick = ClickSelectCard;
        }

        public void ShowDefault()
        {
            _faceGo.SetActive(true);
            _batValueGo.SetActive(true);
            _basicValueGo.SetActive(false);
        }

        public void ShowBasicAttrs()
        {
            _faceGo.SetActive(false);
            _batValueGo.SetActive(false);
            _basicValueGo.SetActive(true);
        }

        public void SetFace(string atlasName, string spriteName)
        {
            _cgAssignCtrl.SetAtlas(GuiPathDefine.CGROOT, atlasName, spriteName, null, new object[0]);
        }
        public void SetRankIcon(int id)
        {
            _rankAssignCtrl.SetIconAtlasById(id, null, new object[0]);
        }
        public void SetTittle(string tittle)
        {
            _tittleLabel.text = tittle;
        }
        private void ClickSelectCard(UnityEngine.GameObject go)
        {
            if (onClickCard != null)
            {
                onClickCard(_type);
            }
        }
        private void ClickSelectBtn()
        {
            if (onClickBtn != null)
            {
                onClickBtn(_type);
            }
        }

	}
}
