/*
 * One cell of the refine pick list. SetData fills it with an item, a checked state and the current
 * sort order, showing the stat that order sorts by. A click toggles the check and a long press is
 * reported, both through Event to RFUISelection. The check and carried markers are the shared
 * objects that RFUISelection hands to every cell, attached under this cell's check_position and
 * e_position children.
 */
using UnityEngine;

using Game.Core.Event;
using Game.Core.Extension;
using Game.Backpack.Stash;
using Game.Gui.Component;

namespace Game.Backpack.Refine
{
	public sealed class RFUISelectionItem : MonoBehaviour
	{
		private EventDispatcher<RFUISelectionItemEvent> _event = new EventDispatcher<RFUISelectionItemEvent>();
		private bool _selected;
		private Game.Gui.Component.ItemIcon _itemIcon;
		private UILabel _valueLbl;
		private Transform _positionCheck;
		private Transform _positionE;
		private bool _initDone;
		/// <summary>
		/// Seconds a press must last to count as a long press; at zero or below, no long-press
		/// component is added.
		/// </summary>
		private float _longPressDuration = 0.3f;

		public EventDispatcher<RFUISelectionItemEvent> Event
		{
			get
			{
				if (_event == null)
				{
					_event = new EventDispatcher<RFUISelectionItemEvent>();
				}
				return _event;
			}
			set { _event = value; }
		}

		public bool Selected
		{
			get
			{
				return _selected;
			}
			// Attaches or detaches the shared check marker on this cell, but only once Init has
			// found check_position.
			private set
			{
				_selected = value;
				if (_positionCheck == null)
				{
					return;
				}
				SetCommonObjectActive(CommonCheck, _positionCheck, value);
			}
		}

		public VrItem SourceItem { get; private set; }
		public BPUICommonObject CommonE { get; set; }
		public BPUICommonObject CommonCheck { get; set; }

		private void OnDestroy()
		{
			UnInit();
		}

		/// <summary>
		/// Looks up child widgets by name, and any that are missing stay null; SetData then does
		/// nothing. It also registers the long-press handler (listener id 1) and the click handler.
		/// </summary>
		private void Init()
		{
			if (_initDone)
			{
				return;
			}
			_initDone = true;
			Transform tf = null;
			tf = transform.Find("item_icon");
			if (tf != null)
			{
				_itemIcon = tf.GetComponent<ItemIcon>();
			}
			tf = transform.Find("04_label_value");
			if (tf != null)
			{
				_valueLbl = tf.GetComponent<UILabel>();
			}
			tf = transform.Find("check_position");
			if (tf != null)
			{
				_positionCheck = tf.transform;
			}
			tf = transform.Find("e_position");
			if (tf != null)
			{
				_positionE = tf.transform;
			}

			if(_longPressDuration > 0)
			{
				UILongPress longPress = this.gameObject.GetAddComponent<UILongPress>();
				longPress.duration = _longPressDuration;
				longPress.Event.AddListener(1, this.OnItemBtnLongPress);
			}

			gameObject.GetAddComponent<UIEventListener>().onClick = OnSelectedChange;
		}

		private void UnInit()
		{
			if (_initDone)
			{
				_itemIcon = null;
				_valueLbl = null;
				_positionCheck = null;
				_positionE = null;
				_initDone = false;

				if(_longPressDuration > 0)
				{
					UILongPress longPress = this.gameObject.GetAddComponent<UILongPress>();
					longPress.Event.RemoveListener(1, this.OnItemBtnLongPress);
				}
			}
			Event = null;
			Selected = false;
			SourceItem = null;
		}

		/// <summary>
		/// Does nothing when the icon or value label is missing. A null item still clears the check
		/// but leaves the icon and label as they were. For a level, attack, precision, dodge, luck
		/// or cost order, the label shows that stat: LevelHigh on a level 7 item shows 7 and hides
		/// the rarity. Any other order leaves value at -1, which hides the label and shows the
		/// rarity.
		/// </summary>
		public void SetData(VrItem sourceItem, bool selected, BPItemInfos.ComparisonType comparisonType)
		{
			if (!_initDone)
			{
				Init();
			}
			if (_itemIcon == null || _valueLbl == null)
			{
				return;
			}
			SourceItem = sourceItem;
			Selected = selected;
			if (SourceItem == null)
			{
				return;
			}
			int value = -1;
			switch (comparisonType)
			{
				case BPItemInfos.ComparisonType.LevelLow:
				case BPItemInfos.ComparisonType.LevelHigh:
					value = SourceItem.lv;
					break;
				case BPItemInfos.ComparisonType.AttackLow:
				case BPItemInfos.ComparisonType.AttackHigh:
					value = SourceItem.attack;
					break;
				case BPItemInfos.ComparisonType.PrecisionLow:
				case BPItemInfos.ComparisonType.PrecisionHigh:
					value = SourceItem.precision;
					break;
				case BPItemInfos.ComparisonType.DodgeLow:
				case BPItemInfos.ComparisonType.DodgeHigh:
					value = SourceItem.dodge;
					break;
				case BPItemInfos.ComparisonType.LuckLow:
				case BPItemInfos.ComparisonType.LuckHigh:
					value = SourceItem.luck;
					break;
				case BPItemInfos.ComparisonType.CostLow:
				case BPItemInfos.ComparisonType.CostHigh:
					value = SourceItem.itemDesignData.cost;
					break;
			}
			_valueLbl.enabled = value >= 0;
			if (_valueLbl.enabled)
			{
				if (!_valueLbl.gameObject.activeInHierarchy)
				{
					_valueLbl.gameObject.SetActive(true);
				}
				_valueLbl.text = value.ToString();
			}
			_itemIcon.SetItemData(SourceItem.itemDesignData);
			_itemIcon.RareVisibled = value < 0;
			// Carried items get the shared E marker.
			SetCommonObjectActive(CommonE, _positionE, SourceItem.isCarry);
		}

		private void SetCommonObjectActive(BPUICommonObject common, Transform positionTf, bool active)
		{
			if (active)
			{
				common.AttachTo(positionTf);
			}
			else
			{
				common.DetachFrom(positionTf);
			}
		}

		/// <summary>
		/// Empty cells ignore clicks. The flag is flipped before dispatch so the listener reads the
		/// new state.
		/// </summary>
		private void OnSelectedChange(GameObject go)
		{
			if (SourceItem == null)
			{
				return;
			}
			Selected = !Selected;
			Event.Dispatch(RFUISelectionItemEvent.SELECTED_CHANGE, new RFUISelectionItemEvent(this));
		}

		/// <summary>
		/// Reports the cell found on the pressed object and ignores presses without one.
		/// </summary>
		private void OnItemBtnLongPress(UILongPressEvent evt)
		{
			GameObject obj = evt.target;
			if(obj == null)
			{
				return;
			}
			RFUISelectionItem item = obj.GetComponent<RFUISelectionItem>();
			if(item == null)
			{
				return;
			}
			Event.Dispatch(RFUISelectionItemEvent.ITEM_LONG_PRESS, new RFUISelectionItemEvent(item));
		}
	}
}
