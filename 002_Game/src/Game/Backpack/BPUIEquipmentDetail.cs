/*
 * Popup that shows the details of one VrItem: rarity, evolve steps, level, stats, experience,
 * abilities, and lock and delete buttons. Show fills every field through UpdateInfo and slides the
 * block in with its TweenPosition. Closing, by button or Hide, plays that tween backward, and when
 * it finishes the popup deactivates and dispatches CLOSE. The lock button dispatches LOCK_CHANGE
 * with the requested state and then ignores clicks until LockChangeReply reports back. The trash
 * button dispatches DELETE_ITEM, and UpdateTrashButton disables it for locked or carried items.
 */
using Game.Backpack.Stash;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Form.Row;
using Game.Gui.Component;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Backpack
{
    public sealed class BPUIEquipmentDetail : MonoBehaviour
    {
        /// <summary>
        /// Produces for example "LV.12" for level 12.
        /// </summary>
        private const string LV_FORMAT = "LV.{0}";

        /// <summary>
        /// Used for the evolve count and for the level out of max level, for example "3/5".
        /// </summary>
        private const string EXP_FORMAT = "{0}/{1}";

        /// <summary>
        /// These two constants are text ids for the lock button label, not literal text.
        /// </summary>
        private const int LOCK_BTN_UNLOCK = 338;//"点击锁定"
        private const int LOCK_BTN_LOCK = 339;//"点击解锁"
        private const string LOCK_BTN_SPRITE_UNLOCK = "btn_lock_n";
        private const string LOCK_BTN_SPRITE_LOCK = "btn_lock_f";

        #region Field In Editor
        [SerializeField]
        private GameObject block;
        [SerializeField]
        private UIButton closeBtn;

        [SerializeField]
        private UISprite rareSpr;
        [SerializeField]
        private UISprite[] evolveSprs;
        [SerializeField]
        private string evolveOn;
        [SerializeField]
        private string evolveOff;
        [SerializeField]
        private UILabel nameLbl;
        [SerializeField]
        private UILabel lvLbl;
        [SerializeField]
        private UILabel maxLevelLbl;
        [SerializeField]
        private UILabel rankLbl;

        // 属性描述
        [SerializeField]
        private BPEquipmentDetailAttr evolveLbl;
        [SerializeField]
        private BPEquipmentDetailAttr attackLbl;
        [SerializeField]
        private BPEquipmentDetailAttr precisionLbl;
        [SerializeField]
        private BPEquipmentDetailAttr dodgeLbl;
        [SerializeField]
        private BPEquipmentDetailAttr luckLbl;
        [SerializeField]
        private BPEquipmentDetailAttr mountTypeLbl;

        [SerializeField]
        private UIDynamicBar expBar;
        [SerializeField]
        private UILabel expLbl;
        [SerializeField]
        private TweenColor expTween;
        [SerializeField]
        private BPUIEquipmentAbility[] abilities;

        [SerializeField]
        private UIButton lockBtn;
        [SerializeField]
        private UIButton trashBtn;
        #endregion

        /// <summary>
        /// Keys are rarity values 1 to 6. Other values give no sprite name, as UpdateInfo handles.
        /// </summary>
        private Dictionary<int, string> _rareSpriteName = new Dictionary<int, string>() { { 1, "sprite_rank_N" }, { 2, "sprite_rank_N+" }, { 3, "sprite_rank_R" }, { 4, "sprite_rank_R+" }, { 5, "sprite_rank_SR" }, { 6, "sprite_rank_SR+" } };

        /// <summary>
        /// Read with the indexer in UpdateInfo, so rankLbl expects a rarity from 1 to 6. Any other
        /// value throws KeyNotFoundException there.
        /// </summary>
        private Dictionary<int, string> _rareName = new Dictionary<int, string>() { { 1, "N" }, { 2, "N+" }, { 3, "R" }, { 4, "R+" }, { 5, "SR" }, { 6, "SR+" } };


        #region Property
        /// <summary>
        /// Created lazily on first read. UnInit sets it to null, which drops every listener.
        /// </summary>
        public EventDispatcher<BPUIEquipmentDetailEvent> Event
        {
            get
            {
                if (_event == null)
                {
                    _event = new EventDispatcher<BPUIEquipmentDetailEvent>();
                }
                return _event;
            }
            set
            {
                _event = value;
            }
        }

        /// <summary>
        /// Init runs on Awake, so the button handlers are in place before the first Show.
        /// </summary>
        void Awake()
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

        public VrItem sourceItem
        {
            get
            {
                return _sourceItem;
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
            _initDone = true;

            // block must carry the TweenPosition that PlayAnimation plays in both directions.
            _blockTween = block.GetComponent<TweenPosition>();

            if(lockBtn != null)
            {
                // The lock button is expected to have children named "background" and "label" with
                // these components.
                _lockBtnSpr = lockBtn.transform.FindChild( "background" ).GetComponent<UISprite>();
                _lockBtnLbl = lockBtn.transform.FindChild( "label" ).GetComponent<UILabelString>();
                lockBtn.gameObject.GetAddComponent<UIEventListener>().onClick = OnLockBtnClick;
            }
            
            if(trashBtn != null)
            {
                trashBtn.gameObject.GetAddComponent<UIEventListener>().onClick = OnTrashBtnClick;      
            }

            closeBtn.gameObject.GetAddComponent<UIEventListener>().onClick = OnCloseBtnClick;
        }

        private void UnInit()
        {
            if (_initDone)
            {
                _blockTween = null;
                _lockBtnSpr = null;
                _lockBtnLbl = null;
                // Keeps lock clicks ignored until the next Show or LockChangeReply.
                _lockBtnEnabled = false;
                _sourceItem = null;

                _initDone = false;
            }

            Event = null;
        }

        private void UpdateEvolve(int evolve, int evolveMax)
        {
            // Example with 5 sprites, evolve 1 and evolveMax 3: sprite 0 shows evolveOn, sprites 1
            // and 2 show evolveOff, sprites 3 and 4 are hidden, and the label reads "1/3". An
            // evolve of 5 is first clamped to 3, which lights all three visible sprites.
            evolve = Mathf.Min(evolve, evolveMax);
            for (int i = 0; i < evolveSprs.Length; ++i )
            {
                if (evolveSprs[i] == null)
                {
                    continue;
                }
                evolveSprs[i].enabled = i < evolveMax;
                if (i < evolve)
                {
                    evolveSprs[i].spriteName = evolveOn;
                }
                else
                {
                    evolveSprs[i].spriteName = evolveOff;
                }
            }
            if (evolveLbl != null)
            {
                evolveLbl.SetValue(string.Format(EXP_FORMAT, evolve, evolveMax));
            }
        }

        private void UpdateExp(int exp, int minExp, int maxExp)
        {
            if (expBar == null) return;

            // The bar receives the raw values. Only the label below decides between MAX and the
            // count.
            expBar.value = exp;
            expBar.min = minExp;
            expBar.max = maxExp;

            // Only an exact match with maxExp counts as full and starts the color tween.
            if(exp == maxExp)
            {
                if(expTween)
                    expTween.enabled = true;
                expLbl.text = "MAX";
            }
            else
            {
                if(expTween)
                    expTween.enabled = false;
                // Restores the normal color, since the tween may have left the label tinted while
                // it was running.
                expLbl.color = Color.white;
                expLbl.text = string.Format("{0} / {1}", exp, maxExp);
            }
        }

        private void UpdateLockState(bool locked)
        {
            if( lockBtn == null )
            {
                return;
            }
            // The pressed sprite always shows the opposite state, as a preview of what the click
            // will do.
            if (locked)
            {
                lockBtn.normalSprite = LOCK_BTN_SPRITE_LOCK;
                lockBtn.hoverSprite = LOCK_BTN_SPRITE_LOCK;
                lockBtn.pressedSprite = LOCK_BTN_SPRITE_UNLOCK;
                _lockBtnSpr.spriteName = LOCK_BTN_SPRITE_LOCK;
                _lockBtnLbl.SetNewIdAndChangeText(LOCK_BTN_LOCK);
            }
            else
            {
                lockBtn.normalSprite = LOCK_BTN_SPRITE_UNLOCK;
                lockBtn.hoverSprite = LOCK_BTN_SPRITE_UNLOCK;
                lockBtn.pressedSprite = LOCK_BTN_SPRITE_LOCK;
                _lockBtnSpr.spriteName = LOCK_BTN_SPRITE_UNLOCK;
                _lockBtnLbl.SetNewIdAndChangeText(LOCK_BTN_UNLOCK);
            }

            // Locking changes whether the item may be deleted, so the trash button is refreshed
            // with it.
            UpdateTrashButton();
        }

        private void UpdateTrashButton()
        {
            if( _sourceItem == null || trashBtn == null )
            {
                return;
            }

            // Locked items and carried items cannot be deleted.
            if( _sourceItem.locked || _sourceItem.isCarry )
            {
                trashBtn.isEnabled = false;
            }
            else
            {
                trashBtn.isEnabled = true;
            }
        }

        private void UpdateInfo(VrItem sourceItem)
        {
            // Stored first, because UpdateLockState and UpdateTrashButton read _sourceItem rather
            // than the argument.
            _sourceItem = sourceItem;
            if (_rareSpriteName.ContainsKey(sourceItem.itemDesignData.rare))
            {
                rareSpr.spriteName = _rareSpriteName[sourceItem.itemDesignData.rare];
            }
            else
            {
                rareSpr.spriteName = null;
            }
            UpdateEvolve(sourceItem.evolve, sourceItem.itemDesignData.evolveMax);
            nameLbl.text = sourceItem.itemDesignData.name;
            lvLbl.text = string.Format(LV_FORMAT, sourceItem.lv);
            if(maxLevelLbl != null)
                maxLevelLbl.text = string.Format(EXP_FORMAT, sourceItem.lv, sourceItem.maxLv);
            if(rankLbl != null)
                rankLbl.text = _rareName[sourceItem.itemDesignData.rare];

            attackLbl.SetValue(sourceItem.attack);
            precisionLbl.SetValue(sourceItem.precision);
            dodgeLbl.SetValue(sourceItem.dodge);
            luckLbl.SetValue(sourceItem.luck);
            // Mount items show their mount type as text, and other items pass 0 to the same field.
            if (sourceItem.itemDesignData.type == (int)ItemType.Mount)//进化装备
            {
                mountTypeLbl.SetValue(BackpackDefine.GetMountTypeStr(sourceItem.itemDesignData.mountType));
            }
            else
            {
                mountTypeLbl.SetValue(0);
            }

            UpdateExp(sourceItem.exp, sourceItem.minExp, sourceItem.maxExp);

            RefineAbilityDesignData.AbilityDetail[] abis = null;
            if (sourceItem.abilityDesignData != null)
            {
                abis = sourceItem.abilityDesignData.abilities.ToArray();
            }

            // Example: with item level 10 and two abilities at levels 5 and 15, slot 0 shows LV5
            // enabled, slot 1 shows LV15 with the disabled overlay, and any further slots are
            // reset.
            for(int i = 0; i < abilities.Length; ++i)
            {
                if(abis != null && abis.Length > i)
                {
                    abilities[i].Set(abis[i], abis[i].level, sourceItem.lv >= abis[i].level);
                }
                else
                {
                    abilities[i].Reset();
                }
            }

            UpdateLockState(sourceItem.locked);
            UpdateTrashButton();
        }

        private void PlayAnimation(bool forward)
        {
            // Going forward, the object is activated so the tween can run. Going back, the close
            // button is hidden first so it cannot be pressed during the slide-out.
            if (forward)
            {
                gameObject.SetActive(true);
            }
            else
            {
                closeBtn.gameObject.SetActive(false);
            }
            // The tween is rewound after Play so it starts from the beginning of the chosen
            // direction rather than from where it stopped.
            _blockTween.Play(forward);

            //重置动画开始状态
            _blockTween.ResetToBeginning();

            // Drops the handler from the previous Show or close, so a reversed animation never
            // runs the handler of the other direction.
            if (_animFinishDelegate != null)
            {
                EventDelegate.Remove(_blockTween.onFinished, _animFinishDelegate);
            }
            _animFinishDelegate = EventDelegate.Add(_blockTween.onFinished, () =>
            {
                if (forward)
                {
                    closeBtn.gameObject.SetActive(true);
                }
                else
                {
                    // Deactivating and dispatching CLOSE happen only after the slide-out has
                    // finished. The event carries no target.
                    gameObject.SetActive(false);
                    Event.Dispatch(BPUIEquipmentDetailEvent.CLOSE, new BPUIEquipmentDetailEvent());
                }

            }, true);
        }
        #endregion


        #region Public
        public void Show(VrItem sourceItem)
        {
            if (!_initDone)
            {
                Init();
            }
            // A null item is ignored, but Init has already run.
            if (sourceItem == null)
            {
                return;
            }
            UpdateInfo(sourceItem);
            // Hidden until the forward animation finishes, at which point its handler shows it
            // again.
            closeBtn.gameObject.SetActive(false);
            _lockBtnEnabled = true;
            PlayAnimation(true);
        }

        public void Hide()
        {
            // Uses the same path as the close button, so CLOSE is still dispatched after the
            // animation.
            OnCloseBtnClick(null);
        }

        /// <summary>
        /// Expected as the answer to LOCK_CHANGE. It refreshes every field from the given item and
        /// accepts lock clicks again.
        /// </summary>
        public void LockChangeReply(VrItem sourceItem)
        {
            UpdateInfo(sourceItem);
            _lockBtnEnabled = true;
        }

        /// <summary>
        /// 隐藏删除按钮和事件
        /// 该类型UI为一次性使用
        /// </summary>
        public void HideTrashBtn()
        {
            trashBtn.gameObject.SetActive(false);
        }

        /// <summary>
        /// 隐藏锁定按钮和事件
        /// 该类型UI为一次性使用
        /// </summary>
        public void HideLockBtn()
        {
            lockBtn.gameObject.SetActive(false);
        }

        #endregion

        #region Event Handler
        private void OnCloseBtnClick(GameObject go)
        {
            // Cleared before the animation, so sourceItem reads null while the popup slides out.
            _sourceItem = null;
            PlayAnimation(false);
            
        }

        private void OnLockBtnClick(GameObject go)
        {
            if (!_lockBtnEnabled)
            {
                return;
            }

            // Blocks repeated clicks from sending several LOCK_CHANGE events before the reply
            // arrives.
            _lockBtnEnabled = false;

            // The event carries the requested new state, which is the opposite of the item's
            // current lock.
            bool isLock = !_sourceItem.locked;
            
            Event.Dispatch(BPUIEquipmentDetailEvent.LOCK_CHANGE, new BPUIEquipmentDetailEvent( this , isLock));
        }

        private void OnTrashBtnClick(GameObject go)
        {
            Event.Dispatch(BPUIEquipmentDetailEvent.DELETE_ITEM, new BPUIEquipmentDetailEvent(this));
        }
        #endregion


        #region Data
        private TweenPosition _blockTween = null;
        /// <summary>
        /// The finish handler registered by the latest PlayAnimation, kept so it can be removed
        /// before the next one is added.
        /// </summary>
        private EventDelegate _animFinishDelegate = null;
        private UISprite _lockBtnSpr = null;
        private UILabelString _lockBtnLbl = null;
        private bool _lockBtnEnabled = false;

        private bool _initDone = false;


        private VrItem _sourceItem;


        private EventDispatcher<BPUIEquipmentDetailEvent> _event;
        #endregion
    }
}
