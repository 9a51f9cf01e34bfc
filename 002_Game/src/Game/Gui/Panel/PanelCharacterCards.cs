/*
 * Shows a page of character cards. OnPanelAwake initialises each CardUI with its list index and
 * routes card clicks, card drops and the home, previous and next buttons to this panel, which
 * turns them into numbered events on its dispatcher. Callers fill each slot through SetCard and
 * the page labels through ShowPageText. The add symbol object is shared by all slots and ends up
 * under whichever card was last set to ShowSymbol. ClosePanel plays tween group 2 and, once it
 * finishes, deactivates the panel and dispatches event 4.
 */
using System.Collections.Generic;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui;
using Game.Core.Gui.Component;
using Game.Gui.Component;
using Game.Gui.Event;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Gui.Panel
{
    public class PanelCharacterCards : Core.Gui.Panel.PanelBase
    {
        /// <summary>
        /// ShowCG shows the picture, rank and name; ShowDefault shows only the flower; ShowSymbol
        /// shows the shared add object; NotShow hides the card.
        /// </summary>
        public enum CardShowType
        {

            ShowCG = 0,
            ShowDefault = 1,
            ShowSymbol = 2,
            NotShow = 3
        }

        public EventDispatcher<PanelCharacterCardsEvent> Event
        {
            get;
            private set;
        }

        public void SetCard(int idx, CardShowType type, string tittle, string atlasName, string spirteName, int rankID)
        {
            // idx must be between 0 and GetCardsCount() - 1, otherwise the list indexer throws.
            var card = _cardUIs[idx];
            // Every card receives the same _addSymbolGo, which lets CardUI hide it when the card
            // that held it switches mode.
            card.SetCard(type, tittle, atlasName, spirteName, rankID, _addSymbolGo);
        }

        public int GetCardsCount()
        {
            return _cardUIs.Count;
        }

        public void ShowPageText(string curPageText, string pageText)
        {
            _curPageLabel.text = curPageText;
            _pageLabel.text = pageText;
        }

        public void ClosePanel()
        {
            _playTween.tweenGroup = 2;
            // The true argument makes the callback one-shot, so repeated closes do not stack
            // handlers.
            EventDelegate.Add(_playTween.onFinished, () =>
            {
                SetActive(false);
                // Dispatched after SetActive(false), so listeners see the panel already hidden.
                Event.Dispatch(4);
            }, true);
            _playTween.Play(true);
        }

        #region 框架重写方法

        protected override void OnPanelAwake()
        {
            Event = new EventDispatcher<PanelCharacterCardsEvent>();
            for (var i = 0; i < _cardUIs.Count; i++)
            {
                // Each card's list position becomes its index, so indexes in events match
                // SetCard's idx.
                _cardUIs[i].InitUI(i);
                _cardUIs[i].onClick = ClickCard;
                _cardUIs[i].onDelete = DeleteCard;
            }

            _playTween = gameObject.GetAddComponent<UIPlayTween>();
            _playTween.includeChildren = true;
            _playTween.resetOnPlay = true;
            _playTween.playDirection = AnimationOrTween.Direction.Forward;

            var listener = _homeBtn.gameObject.GetAddComponent<UJUIEventListener>();
            listener.onClick = ClickBtn;
            listener = _prePageBtn.gameObject.GetAddComponent<UJUIEventListener>();
            listener.onClick = ClickBtn;
            listener = _nextPageBtn.gameObject.GetAddComponent<UJUIEventListener>();
            listener.onClick = ClickBtn;
        }

        protected override void OnPanelStart()
        {
        }

        protected override void OnPanelUpdate()
        {
        }

        protected override void OnPanelEnable()
        {
            // Group 1 opens the panel, and the symbol object stays hidden until a card is set to
            // ShowSymbol.
            _playTween.tweenGroup = 1;
            _playTween.Play(true);
            _addSymbolGo.SetActive(false);
        }

        protected override void OnPanelDisable()
        {
        }

        protected override void OnPanelDestroy()
        {
        }

        #endregion

        #region 交互

        private void ClickBtn(GameObject go)
        {
            if (go == _homeBtn.gameObject)
            {
                ClosePanel();
            }
            else if (go == _prePageBtn.gameObject)
            {
                // Event 1 carries -1 for the previous page and 1 for the next page.
                Event.Dispatch(1, new PanelCharacterCardsEvent(-1));
            }
            else if (go == _nextPageBtn.gameObject)
            {
                Event.Dispatch(1, new PanelCharacterCardsEvent(1));
            }
        }

        private void ClickCard(int idx)
        {
            var card = _cardUIs[idx];
            // Clicks on ShowDefault and NotShow cards raise no event.
            if (card.ShowType == CardShowType.ShowSymbol)
            {
                Event.Dispatch(3);
            }
            else if (card.ShowType == CardShowType.ShowCG)
            {
                // Event 2 carries the card index; event 3 above carries nothing.
                Event.Dispatch(2, new PanelCharacterCardsEvent(idx));
            }
        }

        private void DeleteCard(int idx)
        {
            // Event 5 carries the index of the card that was dropped onto a surface.
            Event.Dispatch(5, new PanelCharacterCardsEvent(idx));
        }

        #endregion

        #region 成员

        [SerializeField]
        private UILabel _curPageLabel;

        [SerializeField]
        private UILabel _pageLabel;

        [SerializeField]
        private UIButton _homeBtn;

        [SerializeField]
        private UIButton _deleteCardBtn;

        [SerializeField]
        private UIButton _prePageBtn;

        [SerializeField]
        private UIButton _nextPageBtn;

        [SerializeField]
        private UnityEngine.GameObject _addSymbolGo;

        [SerializeField]
        private List<CardUI> _cardUIs = new List<CardUI>();

        #endregion

        #region 其他
        private UIPlayTween _playTween;

        #endregion
    }

    public sealed class PanelCharacterCardsEvent : EventBase
    {
        public PanelCharacterCardsEvent()
        {
        }

        /// <summary>
        /// Value holds whatever is passed; in this panel that is always an int page step or card
        /// index.
        /// </summary>
        public PanelCharacterCardsEvent(object value)
        {
            _value = value;
        }

        public object Value { get { return _value; } }
        private object _value;
    }
}
