/*
 * One slot in the carried-equipment list. It shows a VrItem through a BPUIIcon and reports changes
 * to its owner through its own Event. Setting sourceItem refreshes the icon and name and
 * dispatches UPDATE. Clicking the icon or dragging its item out empties the icon and dispatches
 * REMOVE. A long press dispatches ITEM_LONG_PRESS, but only when longPressDuration is above zero.
 * The highlight is a pooled object borrowed from a shared BPUICommonObject and attached at
 * _positionWhite. IsTriggerEnter lets drag code test whether a dragged transform overlaps the
 * slot's background sprite.
 */
using Game.Backpack.Stash;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Gui.Component;
using UnityEngine;

namespace Game.Backpack
{

    // 背包使用装备面板 - 使用装备Item
    public sealed class BPUICarryItem : MonoBehaviour
    {
        [SerializeField]
        private BPUIIcon _bpIcon;//背包装备格
        [SerializeField]
        private UILabel _nameLbl;
        [SerializeField]
        private Transform _positionWhite;
        [SerializeField]
        private BPUICommonObject _commonWhite;//白光对象池

        /// <summary>
        /// Long press is wired up only when this is greater than zero. A value of zero or less
        /// disables it.
        /// </summary>
        [SerializeField]
        private float longPressDuration;

        #region Property
        /// <summary>
        /// Created lazily on first read. UnInit sets it to null, which drops every listener.
        /// </summary>
        public EventDispatcher<BPUICarryItemEvent> Event
        {
            get
            {
                if (_event == null)
                {
                    _event = new EventDispatcher<BPUICarryItemEvent>();
                }
                return _event;
            }
            set
            {
                _event = value;
            }
        }

        /// <summary>
        /// Init runs the first time the slot is enabled, and again after OnDestroy has reset it.
        /// </summary>
        void OnEnable()
        {
            if (!_initDone)
            {
                Init();
            }
        }

        void OnDestroy()
        {
            UnInit();
        }

        /// <summary>
        /// 显示的物品
        /// </summary>
        public VrItem sourceItem
        {
            get
            {
                return _sourceItem;
            }
            set
            {
                // Setting an item before the slot has been enabled still works, because Init runs
                // here.
                if ( !_initDone )
                {
                    Init();
                }
                if ( !_initDone )
                {
                    return;
                }

                _sourceItem = value;
                // A null item clears the icon and empties the name label. UPDATE is dispatched in
                // both cases.
                if (_sourceItem == null)
                {
                    _bpIcon.SetItemData(null);
                    SetName(null);
                }
                else
                {
                    _bpIcon.SetItemData(_sourceItem.itemDesignData);
                    SetName(_sourceItem.itemDesignData.name);
                }
                Event.Dispatch(BPUICarryItemEvent.UPDATE, new BPUICarryItemEvent(this));
            }
        }
        #endregion

        #region Main

        #endregion

        #region Public
        #endregion

        #region Protected
        #endregion

        #region Private

        private void Init()
        {
            if (_initDone)
            {
                return;
            }
            // Set before the icon check, so a slot without a BPUIIcon logs the error once and does
            // not retry on later calls.
            _initDone = true;

            //因为格子不挂载panelbackpack节点上所以不会被初始化
            if (_bpIcon == null)
            {
                TitanUtil.Log.Error("not set BPIcon component");
                return;
            }
            _bpIcon.gameObject.SetActive(true);
            SetName(null);

            // Makes the slot a drop target for dragged items.
            gameObject.GetAddComponent<UIDragDropContainer>();

            // The background sprite on the same object is the area that IsTriggerEnter measures.
            _bgSpr = gameObject.GetComponent<UISprite>();
            // Returns any highlight this slot holds to the pool, so every slot starts unlit.
            SetLight(false);

            //当操作直接引起条目变化时派发更新
            _bpIcon.Event.AddListener((int)BPUIIconEvent.TRIGGER_EXIT, OnIconTriggerExit);
            _bpIcon.gameObject.GetAddComponent<UIEventListener>().onClick = OnIconClick;

            if( longPressDuration > 0f )
            {
                var lp = _bpIcon.gameObject.GetAddComponent<UILongPress>();
                lp.duration = longPressDuration;
                lp.Event.AddListener( (int)UILongPressEvent.LONG_PRESS , OnItemBtnLongPress );
            }


        }

        private void UnInit()
        {
            if (_initDone)
            {
                _bgSpr = null;

                if (_commonWhite != null)
                {
                    _commonWhite.DetachFrom(_positionWhite);
                }

                _sourceItem = null;

                _initDone = false;

                // The component is looked up again, because only the duration decides whether a
                // listener was added in Init.
                if (longPressDuration > 0f)
                {
                    var lp = _bpIcon.gameObject.GetAddComponent<UILongPress>();
                    lp.Event.RemoveListener((int)UILongPressEvent.LONG_PRESS, OnItemBtnLongPress);
                }
            }

            Event = null;
        }

        /// <summary>
        /// Null and empty strings both show as an empty label. A missing label is skipped silently.
        /// </summary>
        private void SetName(string str)
        {
            if (_nameLbl == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(str))
            {
                _nameLbl.text = string.Empty;
            }
            else
            {
                _nameLbl.text = str;
            }
        }

        /// <summary>
        /// 置灰/去除
        /// </summary>
        /// <param name="light"></param>
        public void SetLight(bool light)
        {
            // Init is needed for callers that light the slot before it has been enabled.
            if (!_initDone)
            {
                Init();
            }
            if (light)
            {
                // Takes the first free object from the pool. If every pooled object is already
                // attached elsewhere, nothing appears.
                _commonWhite.AttachTo(_positionWhite);
            }
            else
            {
                _commonWhite.DetachFrom(_positionWhite);
            }
        }

        /// <summary>
        /// otherTf碰撞触发
        /// false:触角点发送碰撞
        /// true：中心点发送碰撞
        /// </summary>
        /// <param name="otherTf"></param>
        /// <param name="triggerCenter"></param>
        /// <returns></returns>
        public bool IsTriggerEnter(Transform otherTf, bool triggerCenter)
        {
            // Distances are measured in world space, and the sprite's size is scaled by its
            // lossyScale to match. Example: a 100x60 sprite at scale 1 with the other transform 60
            // to the side and 20 above. With triggerCenter false the limits are 100 and 60, so the
            // result is true. With triggerCenter true the limits are halved to 50 and 30, so 60 is
            // not below 50 and the result is false.
            Vector3 otherPos = otherTf.position;
            float triggerOffsetX = Mathf.Abs(otherPos.x - _bgSpr.transform.position.x);
            float triggerOffsetY = Mathf.Abs(otherPos.y - _bgSpr.transform.position.y);

            float width = _bgSpr.width * _bgSpr.transform.lossyScale.x;
            float height = _bgSpr.height * _bgSpr.transform.lossyScale.y;

            if (triggerCenter)
            {
                width /= 2f;
                height /= 2f;
            }

            return triggerOffsetX < width && triggerOffsetY < height;
        }

        public void TweenPositionFrom(Vector3 value)
        {
            // The icon's position tween only runs for draggable icons.
            if (_bpIcon == null || !_bpIcon.draggable)
            {
                return;
            }
            _bpIcon.TweenPositionFrom(value);
        }

        //拖拽结束触发
        private void OnIconTriggerExit(BPUIIconEvent evt)
        {
            // Only the icon is cleared here. sourceItem keeps its value, and the listener of
            // REMOVE is expected to act on this slot.
            BPUIIcon bpIcon = evt.target;
            if (bpIcon != null)
            {
                bpIcon.SetItemData(null);
                Event.Dispatch(BPUICarryItemEvent.REMOVE, new BPUICarryItemEvent(this));
            }
        }

        private void OnIconClick(GameObject go)
        {
            if (_bpIcon != null)
            {
                _bpIcon.SetItemData(null);
                Event.Dispatch(BPUICarryItemEvent.REMOVE, new BPUICarryItemEvent(this));
            }
        }


        /// <summary>
        /// The pressed object is the icon, so the owning slot is found on the icon's parent. The
        /// event goes out on this slot's dispatcher, with the parent's BPUICarryItem as its target.
        /// </summary>
        private void OnItemBtnLongPress( UILongPressEvent evt )
        {
            GameObject go = evt.target;
            if( go == null )
            {
                return;
            }

            BPUICarryItem item = go.transform.parent.gameObject.GetComponent<BPUICarryItem>();
            if( item == null)
            {
                return;
            }

            Event.Dispatch( BPUICarryItemEvent.ITEM_LONG_PRESS , new BPUICarryItemEvent(item) );
        }


        #endregion

        #region Event Handler

        #endregion

        #region Data
        private UISprite _bgSpr;

        private VrItem _sourceItem;

        private bool _initDone = false;

        private EventDispatcher<BPUICarryItemEvent> _event;
        #endregion
    }
}
