/*
 * Drives a draggable item icon that fades as it is dragged away and springs back to its resting
 * place when released. On its first use after a successful Init, the icon records its resting
 * position, scale, width, depth and alpha. While the icon is pressed, Update lowers its alpha with
 * distance from that rest point. Once the icon leaves the rest rectangle, Update dispatches
 * TRIGGER_EXIT once and empties the icon. On release, an icon that has not moved goes idle, one
 * that left the rectangle snaps home, and any other icon is lerped home by Update before its depth
 * and alpha are restored.
 */
using System;
using UnityEngine;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Scene;
using Game.Form;
using Game.Form.Row;
using Game.Gui.Component;

namespace Game.Backpack
{
    public sealed class BPUIIcon : MonoBehaviour
    {
        /// <summary>
        /// When false, Update, OnPress and the sprite helpers return at once. Init reads this flag
        /// only once, so setting it later never adds the collider or the drag component.
        /// </summary>
        public bool draggable;

        /// <summary>
        /// Multiplied by Time.deltaTime to give the lerp factor. At 60 fps that is 10/60 ≈ 0.17 of
        /// the remaining distance per frame.
        /// </summary>
        private const int REVERT_SPEED = 10;

        private EventDispatcher<BPUIIconEvent> _event;
        private ItemIcon _itemIcon;
        private IconSprInfo _iconSprInfo;
        private Stats _stats;
        private bool _initDone;

        public EventDispatcher<BPUIIconEvent> Event
        {
            get
            {
                // Created lazily, so listeners can attach before Awake. UnInit sets it to null,
                // and the next read makes a fresh dispatcher.
                if (_event == null) _event = new EventDispatcher<BPUIIconEvent>();
                return _event;
            }
            set
            {
                _event = value;
            }
        }

        /// <summary>
        /// The snapshot is taken on the first read after Init succeeds, not inside Init, so the
        /// rest position is wherever the transform is at that moment. It stays fixed until UnInit
        /// clears it, and it is null while Init keeps failing.
        /// </summary>
        private IconSprInfo iconSprInfo
        {
            get
            {
                // Retries Init here. If the ItemIcon is still missing, the second check returns
                // null and every caller bails out.
                if (!_initDone) Init();
                if (!_initDone) return null;

                if (_iconSprInfo == null)
                {
                    _iconSprInfo = new IconSprInfo();
                    _iconSprInfo.position = transform.position;
                    _iconSprInfo.lossyScale = transform.lossyScale;
                    _iconSprInfo.width = _itemIcon.Icon.width;
                    _iconSprInfo.depth = _itemIcon.Icon.depth;
                    _iconSprInfo.alpha = _itemIcon.Icon.alpha;
                }

                return _iconSprInfo;
            }
        }

        void Awake()
        {
            if (!_initDone) Init();
        }

        void Update()
        {
            if (!_initDone) return;
            if (!draggable) return;
            if (_stats == Stats.None) return;

            var isr = iconSprInfo;
            if (isr == null) return;

            if (_stats == Stats.Press)
            {
                UpdateIconSprAlpha();
                // Uses the full, unhalved range around the rest point.
                if (!IsTriggerEnter(transform, false))
                {
                    // Because the state leaves Press here, the event and the emptying happen only
                    // once per drag; after that Update skips both branches until release.
                    _stats = Stats.TriggerExit;
                    this.Event.Dispatch(BPUIIconEvent.TRIGGER_EXIT, new BPUIIconEvent(this));
                    SetItemData(null);
                }
                // The scene-wide collider switch is held off on every pressed frame. It is turned
                // on while reverting and off again on arrival.
                SceneGlobal.Instance.SetColliderEnable(false);
            }
            else if (_stats == Stats.Revert)
            {
                var tf = transform;
                var delta = Time.deltaTime * REVERT_SPEED;
                tf.position = Vector3.Lerp(tf.position, isr.position, delta);
                UpdateIconSprAlpha();
                SceneGlobal.Instance.SetColliderEnable(true);

                float dis = (tf.position - isr.position).magnitude;

                // Within 0.02 world units the icon snaps exactly to rest, goes idle, and gets its
                // depth and alpha back.
                if (dis < 0.02f)
                {
                    tf.position = isr.position;
                    _stats = Stats.None;
                    ReInitIconSpr();
                    SceneGlobal.Instance.SetColliderEnable(false);
                }
            }
        }

        /// <summary>
        /// Receives press and release. A release after TriggerExit goes straight to None, so
        /// ReInitIconSpr snaps the icon home at once with no lerp.
        /// </summary>
        private void OnPress(bool isPressed)
        {
            if (!_initDone) return;
            if (!draggable) return;

            var isr = iconSprInfo;
            if (isr == null) return;

            if (isPressed)
            {
                _stats = Stats.Press;
            }
            else
            {
                if (_stats == Stats.Press)
                {
                    // Unity's Vector3 equality treats nearly equal positions as equal, so a tiny
                    // jitter still counts as not moved.
                    if (transform.position == isr.position)
                        _stats = Stats.None;
                    else
                        _stats = Stats.Revert;
                }
                else if (_stats == Stats.TriggerExit)
                {
                    _stats = Stats.None;
                }

                if (_stats == Stats.None)
                    ReInitIconSpr();
            }
        }

        void OnDestroy()
        {
            UnInit();
        }

        /// <summary>
        /// The flag is set early and cleared again if ItemIcon is missing, so each later call
        /// retries and logs again.
        /// </summary>
        private void Init()
        {
            if (_initDone) return;
            _initDone = true;

            _itemIcon = GetComponent<ItemIcon>();
            if (_itemIcon == null)
            {
                _initDone = false;
                TitanUtil.Log.Error("not set item icon");
                return;
            }

            // Removes the UISprite from the ItemIcon's object when hideBg is set.
            if (_itemIcon.hideBg) Destroy(_itemIcon.GetComponent<UISprite>());
            SetItemData(null);

            if (draggable)
            {
                var box = gameObject.GetAddComponent<BoxCollider>();
                // The collider matches the icon's pixel size, with zero depth.
                box.size = new Vector3(_itemIcon.Icon.width, _itemIcon.Icon.height, 0);

                var dragObj = gameObject.GetAddComponent<UIDragObject>();
                dragObj.target = transform;
                // Zero momentum stops the drag as soon as it is released instead of letting it
                // coast.
                dragObj.momentumAmount = 0;
            }
        }

        private void UnInit()
        {
            if (_initDone)
            {
                _itemIcon = null;
                _iconSprInfo = null;
                _stats = Stats.None;
                _initDone = false;
            }
            // Runs even when Init never succeeded, dropping all listeners.
            this.Event = null;
        }

        /// <summary>
        /// Needs _itemIcon set by Init; null shows the empty icon.
        /// </summary>
        public void SetItemData(ItemDesignData itemData)
        {
            if (itemData == null)
                _itemIcon.SetEmpty();
            else
                _itemIcon.SetItemData(itemData);
        }

        /// <summary>
        /// Presses, jumps to value and releases, so Update lerps the icon from value back to rest.
        /// If no snapshot exists yet, the first OnPress records the current position as rest before
        /// the jump. If value equals rest, the state ends at None and nothing animates.
        /// </summary>
        public void TweenPositionFrom(Vector3 value)
        {
            OnPress(true);
            transform.position = value;
            OnPress(false);
        }

        private void ReInitIconSpr()
        {
            if (!_initDone) return;
            if (!draggable) return;

            var isr = iconSprInfo;
            if (isr == null) return;

            transform.position = isr.position;
            _itemIcon.Icon.depth = isr.depth;
            _itemIcon.Icon.alpha = isr.alpha;
        }

        private void UpdateIconSprAlpha()
        {
            if (!draggable) return;

            var isr = iconSprInfo;
            if (isr == null) return;

            // Alpha is 1 minus twice the distance. At 0.25 units away alpha is 0.5, and at 0.5
            // units or more it reaches 0 or below.
            float dis = Math.Abs((transform.position - isr.position).magnitude) * 2f;
            _itemIcon.Icon.alpha = (1 - dis);
        }

        /// <summary>
        /// An axis-aligned test of whether otherTf lies near the rest point. Each range is the
        /// recorded width times the lossy scale on that axis, halved when triggerCenter is set. For
        /// example, width 100 and scale 0.0025 give 0.25, or 0.125 when halved.
        /// </summary>
        private bool IsTriggerEnter(Transform otherTf, bool triggerCenter)
        {
            if (!draggable) return false;

            var isr = iconSprInfo;
            if (isr == null) return false;

            var otherPos = otherTf.position;
            var disX = Mathf.Abs(otherPos.x - isr.position.x);
            var disY = Mathf.Abs(otherPos.y - isr.position.y);
            var rangeX = isr.width * isr.lossyScale.x;
            var rangeY = isr.width * isr.lossyScale.y;

            if (triggerCenter)
            {
                rangeX /= 2f;
                rangeY /= 2f;
            }
            return (disX < rangeX && disY < rangeY);
        }

        private enum Stats
        {
            None = 0,
            Press = 1,
            Revert = 2,
            TriggerExit = 3
        }

        private class IconSprInfo
        {
            public Vector3 position;
            public Vector3 lossyScale;
            public int width;
            public int depth;
            public float alpha;
        }
    }

    /// <summary>
    /// Carries the icon that raised TRIGGER_EXIT.
    /// </summary>
    public class BPUIIconEvent : EventBase
    {
        public const int TRIGGER_EXIT = 1;

        public BPUIIconEvent(BPUIIcon target)
        {
            this.target = target;
        }

        public BPUIIcon target { get; private set; }
    }
}
