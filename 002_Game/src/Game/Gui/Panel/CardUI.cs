/*
 * Drives one card slot in a card grid. InitUI attaches a collider, a click listener, a drag
 * component and two atlas controllers to the serialized objects, and reports clicks and drops back
 * to the owner through the onClick and onDelete delegates, both carrying the slot index. SetCard
 * then picks one of four display modes by toggling the name, picture, rank and flower sprites; for
 * the symbol mode it takes over a GameObject passed in by the caller and moves it under this card.
 * InitUI must run before SetCard or SetActive, because both use the controllers and drag component
 * it creates.
 */
using System;
using Game.Core.Extension;
using Game.Core.Gui;
using Game.Core.Gui.Component;
using Game.Gui.Component;
using Game.Gui.Event;
using UnityEngine;
using AnimationOrTween_Direction = AnimationOrTween.Direction;
using Object = UnityEngine.Object;

namespace Game.Gui.Panel
{
    [Serializable]
    internal class CardUI
    {
        /// <summary>
        /// Raised with the slot index given to InitUI when the card is clicked.
        /// </summary>
        public delegate void OnClick(int idx);

        /// <summary>
        /// Raised with the slot index when the card is dragged and dropped onto a surface.
        /// </summary>
        public delegate void OnDelete(int idx);

        public OnClick onClick;
        public OnDelete onDelete;

        /// <summary>
        /// Mode last passed to SetCard; it starts as NotShow, so a card that was never set reads as
        /// hidden.
        /// </summary>
        public PanelCharacterCards.CardShowType ShowType
        {
            get { return _showType; }
        }

        public bool IsActive
        {
            // Follows the card object in the hierarchy, so it is false whenever a parent is
            // inactive too.
            get { return _card.gameObject.activeInHierarchy; }
        }

        public void InitUI(int idx)
        {
            // The index is fixed here, and both delegates report it back.
            _index = idx;
            // NGUI raycasts against colliders, so without this the listener below would receive no
            // clicks.
            _card.GetAddComponent<BoxCollider>();
            var listener = _card.GetAddComponent<UJUIEventListener>();
            listener.onClick = Click;
            _moveItem = _card.GetAddComponent<UIMoveItem>();
            // Drag event id 2 is routed to DropToDelete, which is the only path that raises
            // onDelete.
            _moveItem.Event.AddListener(2, DropToDelete);
            // The picture and rank sprites get separate atlas controllers so each can load its own
            // atlas.
            _cgAssignCtrl = _cgSprite.gameObject.GetAddComponent<AssignAtlasCtrl>();
            _rankAssignCtrl = _rankSprite.gameObject.GetAddComponent<AssignAtlasCtrl>();
        }

        public void SetCard(PanelCharacterCards.CardShowType type, string tittle, string atlasName, string spirteName, int rankID, GameObject go)
        {
            _showType = type;
            // If the passed object is still parented under this card from an earlier symbol
            // display, it is hidden first. The ShowSymbol branch re-shows it, so only the card
            // currently in symbol mode keeps it visible.
            if (go.transform.parent == _card.transform)
            {
                go.SetActive(false);
            }
            // Example: ShowDefault first activates everything through SetActive(true), then hides
            // all but the flower sprite and disables dragging.
            switch (_showType)
            {
                case PanelCharacterCards.CardShowType.NotShow:
                    SetActive(false);
                    break;
                // Only this mode fills the picture, rank and name, and it leaves dragging enabled
                // by SetActive.
                case PanelCharacterCards.CardShowType.ShowCG:
                    SetActive(true);
                    SetFace(atlasName, spirteName);
                    SetRankIcon(rankID);
                    _nameLabel.text = tittle;
                    break;
                case PanelCharacterCards.CardShowType.ShowDefault:
                    SetActive(true);
                    CloseAllButShowDefault();
                    break;
                case PanelCharacterCards.CardShowType.ShowSymbol:
                    SetActive(true);
                    CloseAllButShowAddSymbol(go);
                    break;
            }
        }

        /// <summary>
        /// Toggles the card and all five child visuals together. Dragging is switched on here but
        /// never off, so modes that forbid dragging must disable it afterwards.
        /// </summary>
        public void SetActive(bool active)
        {
            _card.gameObject.SetActive(active);
            _nameTittleSprite.gameObject.SetActive(active);
            _cgSprite.gameObject.SetActive(active);
            _rankSprite.gameObject.SetActive(active);
            _nameLabel.gameObject.SetActive(active);
            _flowerSprite.gameObject.SetActive(active);
            if (active)
            {
                _moveItem.enabled = true;
            }
        }

        private void CloseAllButShowDefault()
        {
            _nameTittleSprite.gameObject.SetActive(false);
            _cgSprite.gameObject.SetActive(false);
            _rankSprite.gameObject.SetActive(false);
            _nameLabel.gameObject.SetActive(false);
            _flowerSprite.gameObject.SetActive(true);
            // Disabled so a placeholder card cannot be dragged onto a surface to raise onDelete.
            _moveItem.enabled = false;
        }

        private void CloseAllButShowAddSymbol(GameObject addGo)
        {
            _nameTittleSprite.gameObject.SetActive(false);
            _cgSprite.gameObject.SetActive(false);
            _rankSprite.gameObject.SetActive(false);
            _nameLabel.gameObject.SetActive(false);
            _flowerSprite.gameObject.SetActive(false);
            addGo.SetActive(true);
            // Reparents the object under this card and centres it on the card.
            addGo.transform.parent = _card.transform;
            addGo.transform.localPosition = Vector3.zero;
            _moveItem.enabled = false;
        }

        private void SetFace(string atlasName, string spirteName)
        {
            // Picture sprites always come from the CG root path combined with the given atlas
            // name.
            _cgAssignCtrl.SetAtlas(GuiPathDefine.CGROOT, atlasName, spirteName);
        }

        private void SetRankIcon(int id)
        {
            _rankAssignCtrl.SetIconAtlasById(id);
        }

        private void Click(GameObject go)
        {
            // Null check, since the owner may not have assigned a handler.
            if (onClick != null)
            {
                onClick(_index);
            }
        }

        private void DropToDelete(MoveItemEvent evt)
        {
            // A drop that lands on no surface is ignored, so only drops onto a surface raise
            // onDelete.
            if (evt.dropSurface == null)
            {
                return;
            }
            if (onDelete != null)
            {
                onDelete(_index);
            }
        }

        [SerializeField]
        private GameObject _card;

        [SerializeField]
        private UISprite _nameTittleSprite;

        [SerializeField]
        private UISprite _cgSprite;

        [SerializeField]
        private UISprite _rankSprite;

        [SerializeField]
        private UISprite _flowerSprite;

        [SerializeField]
        private UILabel _nameLabel;

        private AssignAtlasCtrl _cgAssignCtrl;

        private AssignAtlasCtrl _rankAssignCtrl;

        private UIMoveItem _moveItem;

        private int _index;

        private PanelCharacterCards.CardShowType _showType = PanelCharacterCards.CardShowType.NotShow;
    }
}
