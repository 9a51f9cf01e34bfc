/*
 * Drives the backpack equipment screen, where four tabs each pair a toggle, an equipped-item slot
 * and an item type, and a scroll list shows the owned items of the focused tab. Clicks, drags,
 * drops and long presses on list items or slots become equip, unequip, lock and trash requests,
 * each sent as a PanelBackpackEvent that carries a reply callback. The replies update the slots,
 * the list and the capacity label. Slot updates in turn recolour the battle stat labels, refresh
 * the changed basic attributes and redraw a stacked skill-point bar. OnInit must run before
 * OnEnter, because every lookup map and listener is built there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Core.Scene;
using Game.Core.Common;
using Game.Core.Extension;
using Game.Core.Form;

using Game.Play.Attrs;
using Game.Gui.Component;
using Game.Backpack.Stash;
using Game.Gui.Panel;
using Game.Form.Table;
using Game.Form.Row;
using TitanUtil;
namespace Game.Backpack
{
    public sealed class PanelBackpackEquipment : BPSubPanelBase
    {
        /// <summary>
        /// Binds one tab toggle to its equipped-item slot and the item type that slot accepts.
        /// </summary>
        private sealed class TabInfo
        {
            public UIToggle tab;
            public BPUICarryItem carry;
            public ItemType itemType;
        }

        private const string MX_COST_FORMAT = "/{0}";

        /// <summary>
        /// Tab toggles in order; index i pairs with carrySprs[i] and _tabItemType[i].
        /// </summary>
        [SerializeField]
        private UIToggle[] tabBtns;
        //ItemType.{weapon, armor, decoration, mount}
        private ItemType[] _tabItemType = new ItemType[]
        {
            ItemType.Weapon,
            ItemType.Armor,
            ItemType.Decoration,
            ItemType.Mount
        };

        /// <summary>
        /// Equipped-item slots, one per tab, in the same order as tabBtns.
        /// </summary>
        [SerializeField]
        private BPUICarryItem[] carrySprs;

        /// <summary>
        /// Battle stat labels; index i shows the value of _attrTypes[i], and the text is parsed
        /// back as the previous value on the next refresh.
        /// </summary>
        [SerializeField]
        private UILabel[] valueLbls;

        [SerializeField]
        private UILabel mountTypeLbl;
        /// <summary>
        /// Text helper on mountTypeLbl that shows the mount type of the item in the mount slot.
        /// </summary>
        private UILabelString _mountLblStr;

        [SerializeField]
        private UILabel costMaxLbl;

        [SerializeField]
        private BPUIScrollView itemScrollView;

        [SerializeField]
        private UILabel[] abilityLbls;
        /// <summary>
        /// Colours for a stat label after a refresh: _colorUp when the value rose, _colorDone when
        /// it fell, and _colorKeep otherwise or when colouring is off.
        /// </summary>
        private Color _colorUp = new Color(0.2f, 0.5254902f, 0.07450981f);
        private Color _colorDone = new Color(1f, 0f, 0f);
        private Color _colorKeep = new Color(0.3019608f, 0.3019608f, 0.3019608f);

        [SerializeField]
        private UILabel capacityLbl;

        [SerializeField]
        private UIButton refineBtn;

        [SerializeField]
        private UIButton trashBtn;

        [SerializeField]
        private BPUIEquipmentDetail detailBlock;

        [SerializeField]
        private BPAttrScrollView attrScrollView;

        /// <summary>
        /// Per-tab bindings built in OnInit, indexed the same way as tabBtns.
        /// </summary>
        private TabInfo[] _tabs;
        /// <summary>
        /// Reverse lookups to a tab index, keyed by toggle name, by item type and by slot, used by
        /// the toggle, item and slot event handlers.
        /// </summary>
        private Dictionary<string, int> _tabLayerName;
        private Dictionary<ItemType, int> _tabLayerItemType;
        private Dictionary<BPUICarryItem, int> _tabLayerCarrySpr;
        /// <summary>
        /// Child BPUICommonObject components, hidden in OnInit and reset to their start position
        /// whenever a tab is focused.
        /// </summary>
        private BPUICommonObject[] _commonObjs;
        /// <summary>
        /// Basic attribute values keyed by attribute id, captured at enter and replaced as changes
        /// are reported, so each refresh lists only what changed since the previous one.
        /// </summary>
        private Dictionary<int, int> _oriAttrs;
        private BattleAttrType[] _attrTypes = new BattleAttrType[]{
            BattleAttrType.Attack, 
            BattleAttrType.Precision,
            BattleAttrType.Dodge,
            BattleAttrType.Luck
        };

        /// <summary>
        /// Index of the focused tab; -1 means none, as it is before the first enter and after
        /// OnUnInit.
        /// </summary>
        private int _focusTab = -1;
        /// <summary>
        /// Cleared while the detail block is open so list drags and drops are ignored; restored in
        /// OnDetailBlockClose.
        /// </summary>
        private bool _itemDraggable = true;

        /// <summary>
        /// Handlers check this so they react only after the panel has fully entered.
        /// </summary>
        private bool isEnter
        {
            get
            {
                return state == State.Entered;
            }
        }

        //技能條
        [SerializeField]
        private GameObject _skillBar;

        [SerializeField]
        private UISprite _skillBarBase;
        [SerializeField]
        private GameObject _skillBarEnd;

        /// <summary>
        /// Camera used to turn the mouse position into a ray and a world point for the skill bar.
        /// </summary>
        private Camera _uiCamera;
        private SkillDesignTable _skillTbl;

        /// <summary>
        /// Pool of clones of _skillBarBase, one per skill segment. Clones are added as needed and
        /// never destroyed, and any left over are hidden.
        /// </summary>
        private List<UISprite> _skillBarSub = new List<UISprite>();

        [SerializeField]
        private GameObject _skillLabelWindow;

        [SerializeField]
        private UILabel _skillLabel;

        /// <summary>
        /// Segment colours, reused in cycle by segment index, so the fourth segment takes the first
        /// colour again.
        /// </summary>
        private readonly Color[] SkillBarColor = new Color[] { new Color(0.972549f, 0.5058824f, 1f, 1f), new Color(0.043137256f, 0.33333334f, 0.7490196f, 1f), new Color(0.1254902f, 0.9411765f, 0.19607843f, 1f) };

        #region Life Cycle

        [SerializeField]
        private UIDragDropRoot _dragDropRoot;

        /// <summary>
        /// Builds the tab bindings and lookup maps and subscribes to slot, list, toggle,
        /// detail-block and escape-key events. Tab buttons and slots must match in count, or it
        /// logs and returns before anything is built. Toggle names and slots must each be unique,
        /// since Dictionary.Add throws on a duplicate key.
        /// </summary>
        protected override void OnInit()
        {
            if (tabBtns.Length != carrySprs.Length)
            {
                Log.Error("tabBtns count not eq carrySprs count");
                return;
            }
            _tabs = new TabInfo[tabBtns.Length];
            _tabLayerName = new Dictionary<string, int>();
            _tabLayerItemType = new Dictionary<ItemType, int>();
            _tabLayerCarrySpr = new Dictionary<BPUICarryItem, int>();
            for (int i = 0; i < _tabs.Length; i++)
            {
                _tabs[i] = new TabInfo()
                {
                    tab = tabBtns[i],
                    carry = carrySprs[i],
                    itemType = _tabItemType[i]
                };
                _tabLayerName.Add(tabBtns[i].name, i);
                _tabLayerItemType.Add(_tabItemType[i], i);
                _tabLayerCarrySpr.Add(carrySprs[i], i);
                carrySprs[i].Event.AddListener(BPUICarryItemEvent.UPDATE, OnCarryUpdate);
                carrySprs[i].Event.AddListener(BPUICarryItemEvent.REMOVE, OnCarryRemove);
                carrySprs[i].Event.AddListener(BPUICarryItemEvent.ITEM_LONG_PRESS, OnCarryItemLongPress);
            }

            _mountLblStr = mountTypeLbl.gameObject.GetAddComponent<UILabelString>();
            itemScrollView.Event.AddListener(BPUIScrollViewEvent.ITEM_CLICK, OnItemBtnClick);
            itemScrollView.Event.AddListener(BPUIScrollViewEvent.ITEM_DRAG, OnItemBtnDrag);
            itemScrollView.Event.AddListener(BPUIScrollViewEvent.ITEM_DROP, OnItemBtnDrop);
            itemScrollView.Event.AddListener(BPUIScrollViewEvent.ITEM_LONG_PRESS, OnItemBtnLongPress);
            for (int i = 0; i < tabBtns.Length; i++)
            {
                EventDelegate.Add(tabBtns[i].GetComponent<UIToggle>().onChange, OnTabBtnChange);
            }

            detailBlock.gameObject.SetActive(false);
            detailBlock.Event.AddListener(BPUIEquipmentDetailEvent.LOCK_CHANGE, OnItemLockChange);
            detailBlock.Event.AddListener(BPUIEquipmentDetailEvent.CLOSE, OnDetailBlockClose);
            detailBlock.Event.AddListener(BPUIEquipmentDetailEvent.DELETE_ITEM, OnTrashBtnClick);

            refineBtn.gameObject.GetAddComponent<UIEventListener>().onClick = OnRefineBtnClick;
            // Only the trash button tweens in the TrashBtnToggle group are switched to play once,
            // so that group does not loop.
            var uiTweeners = trashBtn.gameObject.GetComponents<UITweener>();
            for (int i = 0; i < uiTweeners.Length; i++)
            {
                if (uiTweeners[i].tweenGroup != (int)TweenGroup.TrashBtnToggle)
                {
                    continue;
                }
                uiTweeners[i].style = UITweener.Style.Once;
            }

            // Adds one UIPlayTween per group to the shared _playTwns map so PlayTweenGroup and
            // StopTweenGroup can drive them later.
            _playTwns.Add(TweenGroup.TrashShake, this.gameObject.AddComponent<UIPlayTween>());
            _playTwns.Add(TweenGroup.TrashProce, this.gameObject.AddComponent<UIPlayTween>());
            _playTwns.Add(TweenGroup.SkillInfo, this.gameObject.AddComponent<UIPlayTween>());
            // Makes the trash button a drop target so a dragged item can land on it, which
            // OnItemBtnDrop checks.
            trashBtn.gameObject.GetAddComponent<UIDragDropContainer>();

            _commonObjs = this.GetComponentsInChildren<BPUICommonObject>(true);
            for (int i = 0; i < _commonObjs.Length; i++)
            {
                _commonObjs[i].gameObject.SetActive(false);
            }

            if (SceneGlobal != null)
            {
                SceneGlobal.Event.AddListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
            }
            // Takes the first camera found on this object or its parents; the skill bar hit and
            // position math depend on it.
            _uiCamera = this.gameObject.GetComponentsInParent<Camera>()[0];
            _skillTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SkillDesignTable>();
        }

        /// <summary>
        /// Removes every listener added in OnInit and drops the maps. _focusTab goes back to -1, so
        /// the next enter starts with no focused tab.
        /// </summary>
        protected override void OnUnInit()
        {
            for (int i = 0; i < tabBtns.Length; i++)
            {
                EventDelegate.Remove(tabBtns[i].GetComponent<UIToggle>().onChange, OnTabBtnChange);
            }
            for (int i = 0; i < carrySprs.Length; i++)
            {
                if (carrySprs[i] == null)
                {
                    continue;
                }
                carrySprs[i].Event.RemoveListener(BPUICarryItemEvent.UPDATE, OnCarryUpdate);
                carrySprs[i].Event.RemoveListener(BPUICarryItemEvent.REMOVE, OnCarryRemove);
                carrySprs[i].Event.RemoveListener(BPUICarryItemEvent.ITEM_LONG_PRESS, OnCarryItemLongPress);
            }
            itemScrollView.Event.RemoveListener(BPUIScrollViewEvent.ITEM_CLICK, OnItemBtnClick);
            itemScrollView.Event.RemoveListener(BPUIScrollViewEvent.ITEM_DRAG, OnItemBtnDrag);
            itemScrollView.Event.RemoveListener(BPUIScrollViewEvent.ITEM_DROP, OnItemBtnDrop);
            itemScrollView.Event.RemoveListener(BPUIScrollViewEvent.ITEM_LONG_PRESS, OnItemBtnLongPress); ;

            detailBlock.Event.RemoveListener(BPUIEquipmentDetailEvent.LOCK_CHANGE, OnItemLockChange);
            detailBlock.Event.RemoveListener(BPUIEquipmentDetailEvent.CLOSE, OnDetailBlockClose);
            detailBlock.Event.RemoveListener(BPUIEquipmentDetailEvent.DELETE_ITEM, OnTrashBtnClick);
            _tabs = null;
            _mountLblStr = null;
            _tabLayerName.Clear();
            _tabLayerName = null;
            _tabLayerItemType.Clear();
            _tabLayerItemType = null;
            _tabLayerCarrySpr.Clear();
            _tabLayerCarrySpr = null;
            _focusTab = -1;
            if (SceneGlobal != null)
            {
                SceneGlobal.Event.RemoveListener(SceneGlobalEventType.ON_KEY_ESC_DOWN, OnSceneGlobalKeyEscDown);
            }
        }

        protected override void OnEnter()
        {
            this.InitUI();
        }

        /// <summary>
        /// Exit goes through a buffer: the handler moves the panel to ReadyToExit only when whoever
        /// receives EQUIPMENT_PUSH_BUFFER invokes the cb.
        /// </summary>
        protected override void OnBeforeExit()
        {
            Action handler = () =>
            {
                state = State.ReadyToExit;
            };
            PanelBackpackEvent.PushBuffer buffer = new PanelBackpackEvent.PushBuffer()
            {
                cb = handler
            };
            this.Event.Dispatch(PanelBackpackEvent.EQUIPMENT_PUSH_BUFFER, new PanelBackpackEvent(buffer));
        }

        protected override void OnPanelUpdate()
        {
            base.OnPanelUpdate();
        }
        
        /// <summary>
        /// Unity calls this on pause. Clearing the drag-drop root children and every slot highlight
        /// keeps a drag cut off by the pause from leaving a dragged copy or a lit slot behind.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                if (_dragDropRoot != null)
                {
                    NGUITools.DestroyChildren(_dragDropRoot.gameObject.transform);
                }

                for (int i = 0; i < carrySprs.Length; i++)
                {
                    if (carrySprs[i] == null)
                    {
                        continue;
                    }
                    //clear light
                    carrySprs[i].SetLight(false);
                }
            }
        }
        #endregion

        /// <summary>
        /// Resets the screen on each enter. Value labels are emptied so the first UpdateAttrValue
        /// reads 0 as the old value. Basic attributes are snapshotted so the changed-attribute list
        /// starts empty. Tab 0 is focused and each slot is filled from the backpack's carried
        /// items, or cleared when none exists for that type.
        /// </summary>
        private void InitUI()
        {
            //ability
            for (int i = 0; i < valueLbls.Length; i++)
            {
                valueLbls[i].text = string.Empty;
                // Assigning onPress replaces any earlier handler, so repeated enters do not stack
                // tooltip handlers.
                valueLbls[i].gameObject.GetAddComponent<UIEventListener>().onPress = ValueOnPress;
            }

            _oriAttrs = new Dictionary<int, int>();
            foreach (BasicAttrType t in Enum.GetValues(typeof(BasicAttrType)))
            {
                _oriAttrs.Add((int)t, this.player.PlayerAttrs.GetBasicAttr(t));
            }
            List<AttrItem> items = new List<AttrItem>();
            attrScrollView.DataBind(items);
            capacityLbl.text = string.Empty;
            if (_tabs.Length > 0)
            {
                // RevertFocusTab already sets _focusTab to 0, so FocusTab must be forced or its
                // same-tab check would return before binding the list.
                this.RevertFocusTab(0);
                this.FocusTab(0, true);
            }
            this.UpdateCapacity();

            Dictionary<int, VrItem> carries = null;
            if (playerBackpack != null)
            {
                carries = playerBackpack.GetEquipmentCarries();
            }
            for (int i = 0; i < _tabs.Length; i++)
            {
                TabInfo tab = _tabs[i];
                int useItemType = (int)tab.itemType;
                if (carries != null && carries.ContainsKey(useItemType))
                {
                    tab.carry.sourceItem = carries[useItemType];
                }
                else
                {
                    tab.carry.sourceItem = null;
                }
            }

            // Colouring is off here, so every label starts in _colorKeep even though the old
            // values were read as 0.
            UpdateAttrValue(false);
        }

        /// <summary>
        /// Sets exactly one toggle on, the one at tabIdx, and records it in _focusTab.
        /// optionCanBeNone is lifted around each assignment so a grouped toggle can be switched off
        /// directly, then restored so the user cannot clear the group.
        /// </summary>
        private void RevertFocusTab(int tabIdx)
        {
            for (int i = 0; i < _tabs.Length; i++)
            {
                _tabs[i].tab.optionCanBeNone = true;
                _tabs[i].tab.value = (i == tabIdx);
                _tabs[i].tab.optionCanBeNone = false;

                if (_tabs[i].tab.value)
                {
                    _focusTab = i;
                }
            }
        }

        /// <summary>
        /// Rebinds the item list to the backpack's equipment of the tab's item type. If the tab is
        /// already focused it does nothing unless forcibly is true, which trash replies and enter
        /// use to refresh the same tab. Common objects are reset before the rebind.
        /// </summary>
        private void FocusTab(int tabIdx, bool forcibly = false)
        {
            if (!forcibly && _focusTab == tabIdx)
            {
                return;
            }
            _focusTab = tabIdx;
            if (playerBackpack != null)
            {
                for (int i = 0; i < _commonObjs.Length; i++)
                {
                    //go2OrginlPos
                    _commonObjs[i].Reset();
                }
                itemScrollView.DataBind(playerBackpack.GetEquipmentList(_tabs[tabIdx].itemType));
            }
        }

        /// <summary>
        /// Returns the tab index for an item type id, or -1 when no tab holds that type. Callers
        /// treat a negative result as "ignore".
        /// </summary>
        private int GetTabIdxByItemTypeId(int itemTypeId)
        {
            ItemType itemType = (ItemType)itemTypeId;
            int tabIdx = -1;
            if (_tabLayerItemType.ContainsKey(itemType))
            {
                tabIdx = _tabLayerItemType[itemType];
            }
            return tabIdx;
        }

        /// <summary>
        /// Shows the count over the capacity, for example 37 items in a 50 slot backpack gives
        /// "37/50", or "0/0" without a backpack. The label is assigned only when the text differs.
        /// </summary>
        private void UpdateCapacity()
        {
            int eqCap = 0;
            int eqCount = 0;
            if (playerBackpack != null)
            {
                eqCap = playerBackpack.EquipmentCapacity;
                eqCount = playerBackpack.EquipmentCount;
            }
            string str = string.Format("{0}/{1}", eqCount, eqCap);
            if (capacityLbl.text != str)
            {
                capacityLbl.text = str;
            }
        }

        /// <summary>
        /// Lights only the slot at idx; passing -1 turns every slot off.
        /// </summary>
        private void HighLightCarrySpr(int idx)
        {
            for (int i = 0; i < carrySprs.Length; i++)
            {
                if (carrySprs[i] == null)
                {
                    continue;
                }
                carrySprs[i].SetLight(idx == i);
            }
        }

        /// <summary>
        /// Refreshes the four battle stat labels, the mount type label, the changed basic
        /// attributes and the skill bar. The old value is parsed from the label text, so with
        /// colorful true a label going from "120" to "135" turns _colorUp and one going to "110"
        /// turns _colorDone.
        /// </summary>
        private void UpdateAttrValue(bool colorful)
        {
            for (int i = 0; i < valueLbls.Length; i++)
            {
                int oldVal = 0;
                int newVal = 0;
                if (!string.IsNullOrEmpty(valueLbls[i].text))
                {
                    oldVal = Convert.ToInt32(valueLbls[i].text);
                }
                if (player != null)
                {
                    newVal = player.PlayerAttrs.GetBattleAttr(_attrTypes[i]);
                }
                valueLbls[i].text = newVal.ToString();
                if (colorful && newVal > oldVal)
                {
                    valueLbls[i].color = _colorUp;
                }
                else if (colorful && newVal < oldVal)
                {
                    valueLbls[i].color = _colorDone;
                }
                else
                {
                    valueLbls[i].color = _colorKeep;
                }
            }

            // The mount tab is always present because ItemType.Mount is one of the four bound
            // types. Its label is shown only while a mount is equipped.
            int mountTabIdx = this.GetTabIdxByItemTypeId((int)ItemType.Mount);
            VrItem tmpVrItem = _tabs[mountTabIdx].carry.sourceItem;
            if (tmpVrItem != null)
            {
                _mountLblStr.SetNewIdAndChangeText(BackpackDefine.GetMountTypeLblStringId(tmpVrItem.itemDesignData.mountType));
                _mountLblStr.gameObject.SetActive(true);
            }
            else
            {
                _mountLblStr.gameObject.SetActive(false);
            }

            List<AttrItem> items = new List<AttrItem>();
            // Only attributes that differ from the stored baseline are listed, each with its
            // difference, and the baseline is moved to the new value. For example, a stat going
            // from 10 to 12 lists value 12 with diff +2, and an unchanged refresh afterwards lists
            // nothing.
            foreach (BasicAttrType t in Enum.GetValues(typeof(BasicAttrType)))
            {
                int val = this.player.PlayerAttrs.GetBasicAttr(t);
                if (val != _oriAttrs[(int)t])
                {
                    AttrItem item = new AttrItem();
                    item.attrID = (int)t;
                    item.value = val;
                    item.diff = val - _oriAttrs[(int)t];
                    items.Add(item);
                    _oriAttrs[(int)t] = val;
                }
            }
            attrScrollView.DataBind(items);

            this.ShowSkillBar();
        }

        /// <summary>
        /// Casts a ray from the mouse through the UI camera and reports whether it hits the skill
        /// bar collider within 300 units.
        /// </summary>
        bool ColliderDetect()
        {
            RaycastHit hit;
            Ray ray = _uiCamera.ScreenPointToRay(Input.mousePosition);
            if (_skillBar.gameObject.collider.Raycast(ray, out hit, 300f))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows a tooltip naming the skill under the pointer and its share of the total. The
        /// pointer's position along the bar becomes a fraction, and the first sorted skill whose
        /// cumulative share reaches it is chosen. For example, with points 30, 10 and 60 and the
        /// pointer at 0.35, the first cumulative share 0.3 falls short and the second, 0.4,
        /// matches, giving "name : 10.00%". The name stays empty when the skill table has no entry.
        /// </summary>
        private void ShowSkillInfo()
        {
            Vector3 screenToWorldPointPos = _uiCamera.ScreenToWorldPoint(Input.mousePosition);
            float leftLen = screenToWorldPointPos.x - _skillBar.transform.position.x;
            float totalLen = _skillBarEnd.transform.position.x - _skillBarBase.transform.position.x;
            float mousePercent = leftLen / totalLen;

            Dictionary<int, int> equippedTable = player.PlayerBattle.GetEquippedSkillPointTable();
            int luckValue = player.PlayerAttrs.GetBattleAttr(BattleAttrType.Luck);

            // Skill id 1 is reduced by luck: with 50 points and luck 3 it becomes max(0, 50 - 30)
            // = 20, and with luck above 50 it becomes 0. ShowSkillBar applies the same rule, so
            // the tooltip and bar agree.
            if (equippedTable.ContainsKey(1))
            {
                equippedTable[1] = equippedTable[1] >= luckValue ? Math.Max(0, equippedTable[1] - (luckValue * 10)) : 0;
            }

            int totalPoint = 0;

            foreach (int skillID in equippedTable.Keys)
            {
                totalPoint += equippedTable[skillID];
            }

            List<int> sortSkillIDs = GetSortedIndex(equippedTable);

            int lastPoint = 0;
            int percentTotalPoint = 0;
            float barPercent = 0;
            string skillStr = string.Empty;

            for (int i = 0; i < sortSkillIDs.Count; i++)
            {
                lastPoint = percentTotalPoint;
                percentTotalPoint += equippedTable[sortSkillIDs[i]];
                float tempPercent = (float)percentTotalPoint / (float)totalPoint;
                if (tempPercent >= mousePercent)
                {
                    barPercent = (float)(percentTotalPoint - lastPoint) / (float)totalPoint;
                    if (_skillTbl != null && _skillTbl.GetDesignData(sortSkillIDs[i]) != null)
                    {
                        skillStr = _skillTbl.GetDesignData(sortSkillIDs[i]).name;
                    }
                    break;
                }
            }

            skillStr = string.Format("{0} : {1}%", skillStr, (barPercent * 100).ToString("0.00"));
            SingletonBase<SceneGlobal>.Instance.ShowToolTip(skillStr);
        }

        /// <summary>
        /// Draws the skill bar as stacked sprites, one per skill in ascending id order. Sprite i is
        /// as wide as the cumulative share up to skill i, and earlier sprites get higher depth so
        /// they sit on top of the longer ones. For example, points 30, 10 and 60 give widths of
        /// 30%, 40% and 100%, which show as bands of 30%, 10% and 60%.
        /// </summary>
        private void ShowSkillBar()
        {
            Dictionary<int, int> equippedTable = player.PlayerBattle.GetEquippedSkillPointTable();
            int luckValue = player.PlayerAttrs.GetBattleAttr(BattleAttrType.Luck);

            if (equippedTable.ContainsKey(1))
            {
                equippedTable[1] = equippedTable[1] >= luckValue ? Math.Max(0, equippedTable[1] - (luckValue * 10)) : 0;
            }

            int totalPoint = 0;

            foreach (int skillID in equippedTable.Keys)
            {
                totalPoint += equippedTable[skillID];
            }

            List<int> sortSkillIDs = GetSortedIndex(equippedTable);

            int percentTotalPoint = 0;

            for (int i = 0; i < sortSkillIDs.Count; i++)
            {
                percentTotalPoint += equippedTable[sortSkillIDs[i]];

                // New clones are made only when the pool is short, placed at the bar's position
                // under _skillBar with unit scale.
                if (_skillBarSub.Count < i + 1)
                {
                    GameObject temp = GameObject.Instantiate(_skillBarBase.gameObject) as GameObject;
                    temp.transform.parent = _skillBar.transform;
                    temp.transform.position = _skillBar.transform.position;
                    temp.transform.localScale = Vector3.one;
                    UISprite _temp = temp.GetAddComponent<UISprite>();
                    _skillBarSub.Add(_temp);
                }

                _skillBarSub[i].depth = _skillBarBase.depth + sortSkillIDs.Count - i;
                _skillBarSub[i].height = _skillBarBase.height;
                float percent = (float)percentTotalPoint / (float)totalPoint;
                _skillBarSub[i].width = (int)((float)_skillBarBase.width * percent);
                _skillBarSub[i].color = SkillBarColor[i % SkillBarColor.Length];
                _skillBarSub[i].gameObject.SetActive(true);
            }
            for (int i = sortSkillIDs.Count; i < _skillBarSub.Count; i++)
            {
                _skillBarSub[i].gameObject.SetActive(false);
            }
            // Assigned on every refresh; replacing onPress keeps a single handler.
            _skillBar.gameObject.GetAddComponent<UIEventListener>().onPress = SkillOnPress;
        }

        /// <summary>
        /// Pressing the bar shows the segment tooltip, and releasing it closes the tooltip.
        /// </summary>
        private void SkillOnPress(GameObject go, bool state)
        {
            if (state)
            {
                ShowSkillInfo();              
            }
            else
            {
                SingletonBase<SceneGlobal>.Instance.CloseToolTip();
            }
        }

        /// <summary>
        /// Returns the dictionary keys in ascending order by pairwise swapping, for example keys 9,
        /// 2 and 5 become 2, 5 and 9, so segment order and colours do not depend on dictionary
        /// order.
        /// </summary>
        private List<int> GetSortedIndex(Dictionary<int, int> targetDictionary)
        {
            List<int> skillIDs = new List<int>();
                          
            foreach (int skillID in targetDictionary.Keys)
            {
                if (!skillIDs.Contains(skillID))
                {
                    skillIDs.Add(skillID);
                }                
            }

            for (int i = 0; i < skillIDs.Count; i++)
            {
                for (int j = i + 1; j < skillIDs.Count; j++)
                {
                    if (skillIDs[i] > skillIDs[j])
                    {
                        int temp = skillIDs[j];
                        skillIDs[j] = skillIDs[i];
                        skillIDs[i] = temp;
                    }
                }
            }

            return skillIDs;
        }

        /// <summary>
        /// While a stat label is held, shows the system message text for that stat, and closes it
        /// on release. Each of the four battle stats maps to its own message id. Nothing is shown
        /// if the label is not found or the table has no text for the id.
        /// </summary>
        private void ValueOnPress(GameObject go, bool state)
        {
            if (state)
            {
                int idx = -1;
                for (int i = 0; i < valueLbls.Length; i++)
                {
                    if (valueLbls[i].gameObject == go)
                    {
                        idx = i;
                    }
                }
                if (idx != -1)
                {
                    BattleAttrType atrType = _attrTypes[idx];
                    int msgID = 0;
                    if (atrType == BattleAttrType.Attack)
                    {
                        msgID = 347;
                    }
                    else if (atrType == BattleAttrType.Precision)
                    {
                        msgID = 348;
                    }
                    else if (atrType == BattleAttrType.Dodge)
                    {
                        msgID = 349;
                    }
                    else if (atrType == BattleAttrType.Luck)
                    {
                        msgID = 350;
                    }
                    SysMsgDesignTable sysMsgTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>();
                    SysMsgDesignData sysData = sysMsgTable.GetDesignData(msgID);
                    if (sysData != null)
                    {
                        SceneGlobal.ShowToolTip(sysData.text);
                    }
                }
               
            }
            else
            {
                SceneGlobal.CloseToolTip();
            }
        }

        #region Event

        /// <summary>
        /// Setting a grouped toggle fires onChange for both the toggle switched off and the one
        /// switched on. Only the one turned on in the EQUIPMENT group, and only after the panel has
        /// entered, refocuses a tab.
        /// </summary>
        private void OnTabBtnChange()
        {
            if (!isEnter)
            {
                return;
            }
            if (UIToggle.current.group != ToggleGroup.EQUIPMENT
                || !UIToggle.current.value)
            {
                return;
            }
            if (_tabLayerName.ContainsKey(UIToggle.current.name))
            {
                this.FocusTab(_tabLayerName[UIToggle.current.name]);
            }
        }

        private void OnRefineBtnClick(GameObject go)
        {
            this.Event.Dispatch(PanelBackpackEvent.SWITCH_REFINE, new PanelBackpackEvent(null));
        }

        /// <summary>
        /// A click on an item that is not already equipped requests equipping it into its type's
        /// slot. The item's world position travels in args so the slot can tween from there when
        /// the reply arrives.
        /// </summary>
        private void OnItemBtnClick(BPUIScrollViewEvent evt)
        {
            if (evt.target == null)
            {
                return;
            }
            BPMoveItem moveItem = evt.target as BPMoveItem;

            VrItem item = moveItem.sourceItem;

            if (item == null || item.isCarry)
            {
                return;
            }

            int tabIdx = this.GetTabIdxByItemTypeId(item.itemDesignData.type);
            if (tabIdx < 0)
            {
                return;
            }

            PanelBackpackEvent.EquipmentCarryChange tmpEvt = new PanelBackpackEvent.EquipmentCarryChange()
            {
                item = item,
                itemType = _tabs[tabIdx].itemType,
                isCarry = true,
                args = new object[] { moveItem.transform.position },
                cb = OnPlayerBackpackEquipmentCarryRply
            };
            this.Event.Dispatch(PanelBackpackEvent.EQUIPMENT_CARRY_CHANGE, new PanelBackpackEvent(tmpEvt));
        }

        /// <summary>
        /// Opens the detail view and blocks dragging and the back-home action until
        /// OnDetailBlockClose restores both.
        /// </summary>
        private void OnItemBtnLongPress(BPUIScrollViewEvent evt)
        {
            if (evt.target == null)
            {
                return;
            }
            _itemDraggable = false;
            EnabledBackHome = false;
            VrItem item = evt.target.sourceItem;
            detailBlock.Show(item);
            //openDetail
        }

        private void OnCarryItemLongPress(BPUICarryItemEvent evt)
        {
            if (evt.target == null)
            {
                return;
            }
            _itemDraggable = false;
            EnabledBackHome = false;
            VrItem item = evt.target.sourceItem;
            detailBlock.Show(item);
        }

        /// <summary>
        /// While dragging, lights the slot that accepts the item's type, and shakes the trash
        /// button if the item can be consumed for refining.
        /// </summary>
        private void OnItemBtnDrag(BPUIScrollViewEvent evt)
        {
            if (evt.target == null || !_itemDraggable)
            {
                return;
            }

            VrItem item = evt.target.sourceItem;
            if (item == null)
            {
                return;
            }
            int tabIdx = this.GetTabIdxByItemTypeId(item.itemDesignData.type);
            if (tabIdx >= 0)
            {
                this.HighLightCarrySpr(tabIdx);
            }
            if (item.RefineConsumable())
            {
                this.PlayTweenGroup(TweenGroup.TrashShake, true);
            }
        }

        /// <summary>
        /// Ends the drag highlight and shake, then resolves the drop. A refine-consumable item
        /// dropped on the trash button is trashed. A drop with no surface targets the item's own
        /// slot. A drop on any other surface counts only if that surface is the item's own slot, so
        /// a weapon dropped on the armor slot is ignored.
        /// </summary>
        private void OnItemBtnDrop(BPUIScrollViewEvent evt)
        {
            if(evt.target == null || !_itemDraggable)
            {
                return;
            }

            this.HighLightCarrySpr(-1);
            this.StopTweenGroup(TweenGroup.TrashShake);

            BPMoveItem moveItem = evt.target as BPMoveItem;
            VrItem item = moveItem.sourceItem;
            if (item == null)
            {
                return;
            }

            int tabIdx = this.GetTabIdxByItemTypeId(item.itemDesignData.type);
            if (tabIdx < 0)
            {
                return;
            }

            BPUICarryItem carry = null;
            if (evt.dropSurface != null)
            {
                if (item.RefineConsumable() && trashBtn.gameObject == evt.dropSurface.gameObject)
                {
                    //collect refine item
                    this.OnItemThrowTrash(item);
                    return;
                }
                else
                {
                    carry = evt.dropSurface.GetComponent<BPUICarryItem>();
                }
            }
            else
            {
                carry = _tabs[tabIdx].carry;
            }

            if (carry == null || carry != _tabs[tabIdx].carry)
            {
                return;
            }

            PanelBackpackEvent.EquipmentCarryChange tmpEvt = new PanelBackpackEvent.EquipmentCarryChange()
            {
                item = item,
                itemType = _tabs[tabIdx].itemType,
                isCarry = true,
                args = new object[] { moveItem.transform.position },
                cb = OnPlayerBackpackEquipmentCarryRply
            };
            this.Event.Dispatch(PanelBackpackEvent.EQUIPMENT_CARRY_CHANGE, new PanelBackpackEvent(tmpEvt));
        }

        /// <summary>
        /// Every slot change, whether from a reply or from enter, recomputes the stats with rise
        /// and fall colouring.
        /// </summary>
        private void OnCarryUpdate(BPUICarryItemEvent evt)
        {
            this.UpdateAttrValue(true);
        }

        /// <summary>
        /// Requests unequipping the slot's type by sending a change with no item, so the reply
        /// clears the slot.
        /// </summary>
        private void OnCarryRemove(BPUICarryItemEvent evt)
        {
            if (!_tabLayerCarrySpr.ContainsKey(evt.target))
            {
                return;
            }
            int tabIdx = _tabLayerCarrySpr[evt.target];

            PanelBackpackEvent.EquipmentCarryChange tmpEvt = new PanelBackpackEvent.EquipmentCarryChange()
            {
                itemType = _tabs[tabIdx].itemType,
                cb = OnPlayerBackpackEquipmentCarryRply
            };
            this.Event.Dispatch(PanelBackpackEvent.EQUIPMENT_CARRY_CHANGE, new PanelBackpackEvent(tmpEvt));
        }


        /// <summary>
        /// Forwards the detail block's lock toggle as a request; the reply refreshes the detail
        /// block.
        /// </summary>
        private void OnItemLockChange(BPUIEquipmentDetailEvent evt)
        {
            if (evt.target.sourceItem == null)
            {
                return;
            }
            PanelBackpackEvent.EquipmentLockChange tmpEvt = new PanelBackpackEvent.EquipmentLockChange()
            {
                item = evt.target.sourceItem,
                isLock = evt.isLock,
                cb = OnPlayerBackpackEquipmentLockRply
            };
            this.Event.Dispatch(PanelBackpackEvent.EQUIPMENT_LOCK_CHANGE, new PanelBackpackEvent(tmpEvt));
        }

        /// <summary>
        /// Trash request from the detail block's delete action; the reply is handled by
        /// OnPlayerBackpackEquipmentTrashRply, the same as a drop on the trash button.
        /// </summary>
        private void OnTrashBtnClick(BPUIEquipmentDetailEvent evt)
        {
            if (evt.target.sourceItem == null)
            {
                return;
            }
            PanelBackpackEvent.EquipmentThrowTrash tmpEvt = new PanelBackpackEvent.EquipmentThrowTrash()
            {
                item = evt.target.sourceItem,
                cb = OnPlayerBackpackEquipmentTrashRply
            };
            this.Event.Dispatch(PanelBackpackEvent.EQUIPMENT_THROW_TRASH, new PanelBackpackEvent(tmpEvt));
        }

        /// <summary>
        /// Undoes what the long-press handlers and the escape handler set: dragging and back-home
        /// are re-enabled and the input key lock is released if it is still set.
        /// </summary>
        private void OnDetailBlockClose(BPUIEquipmentDetailEvent evt)
        {
            _itemDraggable = true;
            EnabledBackHome = true;
            if(SceneGlobal != null && SceneGlobal.InputKey.Lock)
            {
                SceneGlobal.InputKey.Lock = false;
            }
        }

        private void OnItemThrowTrash(VrItem item)
        {
            if (item == null)
            {
                return;
            }
            PanelBackpackEvent.EquipmentThrowTrash tmpEvt = new PanelBackpackEvent.EquipmentThrowTrash()
            {
                item = item,
                cb = OnPlayerBackpackEquipmentTrashRply
            };
            this.Event.Dispatch(PanelBackpackEvent.EQUIPMENT_THROW_TRASH, new PanelBackpackEvent(tmpEvt)); 
        }

        #endregion

        #region Dispatch Event Callback

        /// <summary>
        /// Applies an equip or unequip reply. The slot shows the item, or nothing when isCarry is
        /// false. When a start position is supplied, the slot tweens in from it.
        /// </summary>
        private void OnPlayerBackpackEquipmentCarryRply(VrItem item, ItemType itemType, bool isCarry, object[] args)
        {
            int useItemType = (int)itemType;
            int tabIdx = this.GetTabIdxByItemTypeId(useItemType);
            if (tabIdx < 0)
            {
                return;
            }
            if(!isCarry)
            {
                item = null;
            }

            _tabs[tabIdx].carry.sourceItem = item;
            if (args != null && args.Length > 0)
            {
                _tabs[tabIdx].carry.TweenPositionFrom((Vector3)args[0]);
            }
        }

        private void OnPlayerBackpackEquipmentLockRply(VrItem item, bool isLock)
        {
            //update detail block
            detailBlock.LockChangeReply(item);
        }

        /// <summary>
        /// After an item is trashed, rebinds the list of that item's tab by forcing a refocus,
        /// plays the trash effect, refreshes the capacity and hides the detail block. A null item
        /// is ignored.
        /// </summary>
        private void OnPlayerBackpackEquipmentTrashRply(VrItem item)
        {
            //update scroll view
            if (item == null)
            {
                return;
            }
            int tabIdx = this.GetTabIdxByItemTypeId(item.itemDesignData.type);
            this.FocusTab(tabIdx, true);
            this.PlayTweenGroup(TweenGroup.TrashProce, true);

            this.UpdateCapacity();

            detailBlock.Hide();
        }

        #endregion


        /// <summary>
        /// Escape only acts while both the panel and the detail block are active in the hierarchy.
        /// It locks the input key before hiding the detail block, and OnDetailBlockClose releases
        /// that lock.
        /// </summary>
        private void OnSceneGlobalKeyEscDown(SceneGlobalEvent evt)
        {
            if (!this.gameObject.activeInHierarchy
                || !detailBlock.gameObject.activeInHierarchy)
            {
                return;
            }
            if (SceneGlobal == null)
            {
                return;
            }
            SceneGlobal.InputKey.Lock = true;
            detailBlock.Hide();
        }

    }
}
