/*
 * Drives a scrollable pick list of backpack items for the refine screen in one of two modes:
 * choosing the single item to refine, or choosing up to ten items to consume. A caller sets
 * DataSource, Player and the refine item, then calls DataBind. DataBind records the mode and the
 * pre-selected uids, then runs SortData to filter, sort and fill the recycled cells. Each
 * RFUISelectionItem cell reports clicks and long presses back here. Selection is tracked by uid in
 * _selectedLayerUid rather than in the cells, so it survives scrolling and re-sorting. The select
 * button and long presses are forwarded to listeners as RFUISelectionEvent.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using TitanUtil;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Backpack.Stash;
using Game.Play;

namespace Game.Backpack.Refine
{
	public sealed class RFUISelection : MonoBehaviour
	{
		/// <summary>
		/// refine support item count
		/// </summary>
		public enum SelectionType
		{
			/// <summary>
			/// Each value doubles as the selection limit, because DataBind casts the mode to int
			/// for _maxSelected: Refine allows one pick and Consume allows ten.
			/// </summary>
			Refine = 1,
			Consume = 10,
		}

		[SerializeField] private UIButton popupList;
		[SerializeField] private GameObject popupOptions;
		[SerializeField] private UILabel nameLbl;
		[SerializeField] private UILabel lvLbl;
		[SerializeField] private UILabel expLbl;
		[SerializeField] private UILabel moneyLbl;
		[SerializeField] private GameObject[] consumeBgs;
		[SerializeField] private UIButton selectBtn;
		[SerializeField] private BPUICommonObject _commonE;
		[SerializeField] private BPUICommonObject _commonCheck;
		/// <summary>
		/// Listeners receive SELECT_DONE and ITEM_LONG_PRESS here; UnInit sets it to null and the
		/// Event getter recreates it on next use.
		/// </summary>
		private EventDispatcher<RFUISelectionEvent> _event = new EventDispatcher<RFUISelectionEvent>();
		private Game.Play.Player _player;
		/// <summary>
		/// Minimum number of grid cells. Init clones the first cell until the grid holds this many,
		/// so a prefab with 5 cells gets 16 clones.
		/// </summary>
		private int DEFAULT_ITEM_COUNT = 21;
		/// <summary>
		/// Captured from moneyLbl in Init so UpdateMoneyColor can restore it after showing
		/// _colorConsumeMoneyOver when the gold cost cannot be afforded.
		/// </summary>
		private Color _colorConsumeMoneyOri;
		private Color _colorConsumeMoneyOver = new Color(1f, 0f, 0f);
		private UICustomScrollView _scrollView;
		private UICustomGrid _grid;
		private List<RFUISelectionItem> _optionItems;
		/// <summary>
		/// The filtered, sorted list that grid indexes refer to; _itemLayerUid maps uid to the same
		/// items, and SortData rebuilds both.
		/// </summary>
		private List<VrItem> _items;
		private Dictionary<string, VrItem> _itemLayerUid;
		/// <summary>
		/// Uids currently picked, where only the presence of a key matters. It outlives cell reuse,
		/// so cells read their checked state from here.
		/// </summary>
		private Dictionary<string, bool> _selectedLayerUid;
		/// <summary>
		/// Widgets shown in only one mode: the name label's parent for Refine, and the exp label's
		/// parent plus consumeBgs for Consume.
		/// </summary>
		private Dictionary<SelectionType, GameObject[]> _selectionTypeComs;
		private SelectionType _selectionType;
		private int _maxSelected;
		private BPItemInfos.ComparisonType _comparisonType;
		private UILabel _popupListText;
		private UITweener[] _popupOptionTween;
		private bool _popupOptionActive;
		/// <summary>
		/// Maps each popup option button to its sort order and label text, and each sort order back
		/// to that text for the popup caption.
		/// </summary>
		private Dictionary<GameObject, BPItemInfos.ComparisonType> _popupOptionValues;
		private Dictionary<GameObject, string> _popupOptionTexts;
		private Dictionary<BPItemInfos.ComparisonType, string> _comparisonTypeTexts;
		private bool _initDone;
		private VrItem _refineItem;

		public EventDispatcher<RFUISelectionEvent> Event
		{
			get
			{
				if (_event == null)
				{
					_event = new EventDispatcher<RFUISelectionEvent>();
				}
				return _event;
			}
			set { _event = value; }
		}

		public BPItemInfos DataSource { get; set; }
		public Game.Play.Player Player { set { _player = value; } }

		/// <summary>
		/// Init runs once per lifetime, while InitUI runs on every enable so the popup starts
		/// closed and the shared markers are reset each time the view is shown.
		/// </summary>
		private void OnEnable()
		{
			if (!_initDone)
			{
				Init();
			}
			InitUI();
		}

		private void OnDestroy()
		{
			UnInit();
		}

		private void Init()
		{
			if (_initDone)
			{
				return;
			}
			_initDone = true;
			// Finds the first custom scroll view and grid below this object. Later steps
			// dereference both, so the hierarchy has to contain them.
			_scrollView = transform.GetComponentInChildren<UICustomScrollView>();
			if (_scrollView == null)
			{
				Log.Warn("Don't have UICustomScrollView component.");
			}
			_grid = _scrollView.gameObject.GetComponentInChildren<UICustomGrid>();
			if (_grid == null)
			{
				Log.Warn("Don't have UICustomGrid child.");
			}
			// When scrolling moves cells, the grid calls back with a data index and a recycled
			// cell, so cells are refilled from _items rather than created per item.
			_grid.onDragChangeItem = OnGridDragChange;

			_optionItems = new List<RFUISelectionItem>();
			var scrollViewItems = _grid.GetComponentsInChildren<UICustomScrollViewItem>();
			// Pads only when at least one template cell exists and there are fewer than
			// DEFAULT_ITEM_COUNT; the clones become siblings of the first cell.
			if (scrollViewItems.Length > 0 && scrollViewItems.Length < DEFAULT_ITEM_COUNT)
			{
				var firstTmpl = scrollViewItems[0].gameObject;
				var parentTmpl = scrollViewItems[0].transform.parent.gameObject;
				for (int i = 0; i < (DEFAULT_ITEM_COUNT - scrollViewItems.Length); i++)
				{
					NGUITools.AddChild(parentTmpl, firstTmpl);
				}
			}
			// Re-read after padding so the clones also get a cell component, the shared markers
			// and both listeners.
			scrollViewItems = _grid.GetComponentsInChildren<UICustomScrollViewItem>();
			for (int i = 0; i < scrollViewItems.Length; i++)
			{
				var cell = scrollViewItems[i].gameObject.GetAddComponent<RFUISelectionItem>();
				cell.CommonE = _commonE;
				cell.CommonCheck = _commonCheck;
				cell.Event.AddListener(RFUISelectionItemEvent.SELECTED_CHANGE, OnSelectedChange);
				cell.Event.AddListener(RFUISelectionItemEvent.ITEM_LONG_PRESS, OnItemLongPress);
				_optionItems.Add(cell);
			}

			// Builds the mode-to-widget lists that DataBind uses to show the Refine or Consume
			// parts of the panel.
			_selectionTypeComs = new Dictionary<SelectionType, GameObject[]>();
			var coms = new List<GameObject>();
			coms.Add(nameLbl.transform.parent.gameObject);
			_selectionTypeComs.Add(SelectionType.Refine, coms.ToArray());
			coms.Clear();
			coms.Add(expLbl.transform.parent.gameObject);
			for (int i = 0; i < consumeBgs.Length; i++)
			{
				coms.Add(consumeBgs[i]);
			}
			_selectionTypeComs.Add(SelectionType.Consume, coms.ToArray());
			selectBtn.gameObject.GetAddComponent<UIEventListener>().onClick = OnSelectBtnClick;
			popupList.gameObject.GetAddComponent<UIEventListener>().onClick = OnPopupListClick;
			_popupListText = popupList.GetComponentInChildren<UILabel>();
			_popupOptionTween = popupOptions.GetComponents<UITweener>();
			_popupOptionValues = new Dictionary<GameObject, BPItemInfos.ComparisonType>();
			_popupOptionTexts = new Dictionary<GameObject, string>();
			_comparisonTypeTexts = new Dictionary<BPItemInfos.ComparisonType, string>();
			// Option buttons map to sort orders by child order: the first button becomes
			// ComparisonType value 1, the second value 2, and so on. The hierarchy order therefore
			// has to follow the enum.
			var btns = popupOptions.GetComponentsInChildren<UIButton>();
			for (int i = 0; i < btns.Length; i++)
			{
				var value = (BPItemInfos.ComparisonType)(i + 1);
				var text = btns[i].GetComponentInChildren<UILabel>().text;
				_popupOptionValues.Add(btns[i].gameObject, value);
				_popupOptionTexts.Add(btns[i].gameObject, text);
				_comparisonTypeTexts.Add(value, text);
				btns[i].gameObject.GetAddComponent<UIEventListener>().onClick = OnPopupOptionClick;
			}
			_items = new List<VrItem>();
			_itemLayerUid = new Dictionary<string, VrItem>();
			_selectedLayerUid = new Dictionary<string, bool>();
			// Default sort order until the user picks an option.
			_comparisonType = BPItemInfos.ComparisonType.RareLow;
			_colorConsumeMoneyOri = moneyLbl.color;

			// Hides every common-object child, inactive ones included, so the shared E and check
			// markers stay hidden until a cell attaches them.
			var common_objs = base.GetComponentsInChildren<BPUICommonObject>(true);
			for (int i = 0; i < common_objs.Length; i++)
			{
				common_objs[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Drops references and empties collections. Event and DataSource are cleared even if Init
		/// never ran.
		/// </summary>
		private void UnInit()
		{
			if (_initDone)
			{
				_scrollView = null;
				_grid = null;
				_optionItems.Clear();
				_optionItems = null;
				_items.Clear();
				_items = null;
				_itemLayerUid.Clear();
				_itemLayerUid = null;
				_selectedLayerUid.Clear();
				_selectedLayerUid = null;
				_selectionTypeComs.Clear();
				_selectionTypeComs = null;
				_maxSelected = 0;
				_popupListText = null;
				_popupOptionTween = null;
				_popupOptionActive = false;
				_popupOptionValues.Clear();
				_popupOptionValues = null;
				_popupOptionTexts.Clear();
				_popupOptionTexts = null;
				_comparisonTypeTexts.Clear();
				_comparisonTypeTexts = null;
				_initDone = false;
			}
			Event = null;
			DataSource = null;
		}

		/// <summary>
		/// Closes the popup at once and rewinds its tweens to their start, so the next
		/// PopupOptionActive(true) plays from the closed state.
		/// </summary>
		private void InitUI()
		{
			UpdatePopupListText();
			popupOptions.SetActive(false);
			for (int i = 0; i < _popupOptionTween.Length; i++)
			{
				_popupOptionTween[i].enabled = true;
				_popupOptionTween[i].ResetToBeginning();
			}
			_commonE.Reset();
			_commonCheck.Reset();
		}

		/// <summary>
		/// Refine-mode handler, called after the cell has already flipped its own Selected flag. A
		/// pick made at the limit (one in Refine) unchecks every other cell and clears the set, so
		/// the new pick replaces the old one. The name and level labels show the latest pick and
		/// are blanked when it is unchecked.
		/// </summary>
		private void UpdateRefineSelected(RFUISelectionItem selectionItem)
		{
			bool selectedNew = selectionItem.Selected;
			VrItem item = selectionItem.SourceItem;
			if (selectedNew)
			{
				if (_selectedLayerUid.Count >= _maxSelected)
				{
					for (int i = 0; i < _optionItems.Count; i++)
					{
						if (selectionItem == _optionItems[i])
						{
							continue;
						}
						_optionItems[i].SetData(_optionItems[i].SourceItem, false, _comparisonType);
					}
					_selectedLayerUid.Clear();
				}
				_selectedLayerUid.Add(item.uid, true);
				nameLbl.text = item.itemDesignData.name;
				lvLbl.text = RefineDefine.FormatLV(item.lv, item.maxLv);
			}
			else
			{
				_selectedLayerUid.Remove(item.uid);
				lvLbl.text = nameLbl.text = string.Empty;
			}

			// The select button is offered only while something is picked.
			selectBtn.gameObject.SetActive(_selectedLayerUid.Count > 0);
		}

		/// <summary>
		/// Consume-mode handler. The running totals are parsed from the exp and money labels,
		/// adjusted and written back, so the labels are the only store for them. Each pick adds its
		/// own refineConsumeExp, while money adds the refine item's refineConsumeMoney once per
		/// pick. For example, two picks of 40 exp with a per-pick cost of 100 move the labels from
		/// 0/0 to 80/200. SetRefineItem must be called first.
		/// </summary>
		private void UpdateConsumeSelected(RFUISelectionItem selectionItem)
		{
			bool selectedNew = selectionItem.Selected;
			VrItem item = selectionItem.SourceItem;
			int tmpExp = Convert.ToInt32(expLbl.text);
			int tmpMoney = Convert.ToInt32(moneyLbl.text);
			if (selectedNew)
			{
				// At the limit the cell is reverted to unchecked and the totals stay unchanged.
				if (_selectedLayerUid.Count >= _maxSelected)
				{
					selectionItem.SetData(item, false, _comparisonType);
					return;
				}
				_selectedLayerUid.Add(item.uid, true);
				tmpExp += item.refineConsumeExp;
				tmpMoney += _refineItem.refineConsumeMoney;
			}
			else
			{
				_selectedLayerUid.Remove(item.uid);
				tmpExp -= item.refineConsumeExp;
				tmpMoney -= _refineItem.refineConsumeMoney;
			}
			expLbl.text = tmpExp.ToString();
			moneyLbl.text = tmpMoney.ToString();
			UpdateMoneyColor(tmpMoney);
		}

		/// <summary>
		/// Shows the caption for the current sort order, or an empty caption if no option button
		/// maps to it.
		/// </summary>
		private void UpdatePopupListText()
		{
			if (_comparisonTypeTexts.ContainsKey(_comparisonType))
			{
				_popupListText.text = _comparisonTypeTexts[_comparisonType];
			}
			else
			{
				_popupListText.text = string.Empty;
			}
		}

		/// <summary>
		/// Turns the cost red when the player's gold balance is below value; with no player set,
		/// the original colour is kept.
		/// </summary>
		private void UpdateMoneyColor(int value)
		{
			if (_player != null && _player.PlayerCurrency.Balance(Game.Play.Currency.CurrencyType.Gold) < value)
			{
				moneyLbl.color = _colorConsumeMoneyOver;
			}
			else
			{
				moneyLbl.color = _colorConsumeMoneyOri;
			}
		}

		/// <summary>
		/// Activates the popup object before playing so its tweens can run. Closing plays them in
		/// reverse and leaves the object active.
		/// </summary>
		private void PopupOptionActive(bool active)
		{
			if (!popupOptions.activeInHierarchy)
			{
				popupOptions.SetActive(true);
			}
			_popupOptionActive = active;
			for (int i = 0; i < _popupOptionTween.Length; i++)
			{
				if (active)
				{
					_popupOptionTween[i].PlayForward();
				}
				else
				{
					_popupOptionTween[i].PlayReverse();
				}
			}
		}

		/// <summary>
		/// Rebuilds the visible list. It sorts DataSource in place by the current order and, in
		/// Consume mode, keeps only refine-consumable items. It then fills cells by position,
		/// hiding cells past the item count and checking those whose uid is in the selected set. It
		/// does nothing before Init, and with no DataSource it only empties the lists. Item uids
		/// must be unique because the uid map uses Add.
		/// </summary>
		private void SortData()
		{
			if (!_initDone)
			{
				return;
			}
			_items.Clear();
			_itemLayerUid.Clear();
			if (DataSource == null)
			{
				return;
			}
			DataSource.Sort(_comparisonType);

			for (int i = 0; i < DataSource.Length; i++)
			{
				if (_selectionType == SelectionType.Consume && !DataSource[i].RefineConsumable())
				{
					continue;
				}
				_items.Add(DataSource[i]);
				_itemLayerUid.Add(DataSource[i].uid, DataSource[i]);
			}

			for (int i = 0; i < _optionItems.Count; i++)
			{
				RFUISelectionItem item = _optionItems[i];
				VrItem vrItem = null;
				bool itemVisible = false;
				bool selected = false;
				if (i < _items.Count)
				{
					vrItem = _items[i];
					itemVisible = true;
					selected = _selectedLayerUid.ContainsKey(vrItem.uid);
				}
				item.gameObject.SetActive(itemVisible);
				item.SetData(vrItem, selected, _comparisonType);
			}
			// Re-lays out the grid and resets the scroll view after cells change visibility.
			_grid.Reposition();
			_scrollView.ResetPosition();
		}

		/// <summary>
		/// The item being refined. Consume totals read its refineConsumeMoney, so set it before
		/// binding in Consume mode.
		/// </summary>
		public void SetRefineItem(VrItem item)
		{
			_refineItem = item;
		}

		/// <summary>
		/// Switches mode and seeds the selection. Consume mode writes the starting exp and money
		/// totals to the labels. Refine mode shows the name and level of the first selected uid,
		/// looked up in DataSource, so DataSource must be set whenever a selection is passed.
		/// selectedItems may be null, but duplicate uids would make the Add throw. SortData runs
		/// last so the cells pick up the new selection and mode filter.
		/// </summary>
		public void DataBind(SelectionType selectionType, string[] selectedItems, int consumeExp = 0, int consumeMoney = 0)
		{
			if (!_initDone)
			{
				Init();
			}
			_selectionType = selectionType;
			_maxSelected = (int)selectionType;
			// Shows only the widgets that belong to the active mode.
			foreach (var type in _selectionTypeComs.Keys)
			{
				var objs = _selectionTypeComs[type];
				for (int i = 0; i < objs.Length; i++)
				{
					objs[i].SetActive(type == selectionType);
				}
			}
			if (selectionType == SelectionType.Consume)
			{
				expLbl.text = consumeExp.ToString();
				moneyLbl.text = consumeMoney.ToString();
				UpdateMoneyColor(consumeMoney);
			}
			else if (selectionType == SelectionType.Refine)
			{
				string refineItemUid = null;
				if (selectedItems != null && selectedItems.Length > 0)
				{
					refineItemUid = selectedItems[0];
				}
				VrItem item = refineItemUid == null ? null : DataSource.GetItemByUid(refineItemUid);
				nameLbl.text = item != null ? item.itemDesignData.name : string.Empty;
				lvLbl.text = item != null ? RefineDefine.FormatLV(item.lv, item.maxLv) : string.Empty;
				selectBtn.gameObject.SetActive(item != null);
			}
			_selectedLayerUid.Clear();
			if (selectedItems != null)
			{
				for (int i = 0; i < selectedItems.Length; i++)
				{
					_selectedLayerUid.Add(selectedItems[i], true);
				}
			}
			SortData();
		}

		/// <summary>
		/// Grid refill callback, which returns false for an index outside _items. The cell's
		/// checked state comes from the uid set, not from the cell itself.
		/// </summary>
		private bool OnGridDragChange(int idx, UICustomScrollViewItem scrollViewItem)
		{
			if (idx < 0 || idx >= _items.Count)
			{
				return false;
			}
			VrItem item = _items[idx];
			bool selected = _selectedLayerUid.ContainsKey(item.uid);
			RFUISelectionItem cell = scrollViewItem.gameObject.GetComponent<RFUISelectionItem>();
			cell.SetData(item, selected, _comparisonType);
			return true;
		}

		private void OnSelectBtnClick(GameObject go)
		{
			// Uids are sent in the dictionary's key order.
			List<string> selectedItems = new List<string>(_selectedLayerUid.Keys);
			Event.Dispatch(RFUISelectionEvent.SELECT_DONE, new RFUISelectionEvent(_selectionType, selectedItems.ToArray()));
		}

		/// <summary>
		/// Routes a cell's toggle to the handler for the current mode.
		/// </summary>
		private void OnSelectedChange(RFUISelectionItemEvent evt)
		{
			if (_selectionType == SelectionType.Refine)
			{
				UpdateRefineSelected(evt.target);
			}
			else
			{
				UpdateConsumeSelected(evt.target);
			}
		}

		private void OnItemLongPress(RFUISelectionItemEvent evt)
		{
			Event.Dispatch(RFUISelectionEvent.ITEM_LONG_PRESS, new RFUISelectionEvent(evt.target.SourceItem));
		}

		/// <summary>
		/// Each click on the list button flips the popup between open and closed.
		/// </summary>
		private void OnPopupListClick(GameObject go)
		{
			PopupOptionActive(!_popupOptionActive);
		}

		/// <summary>
		/// Always closes the popup, then applies the chosen order and re-sorts only if the clicked
		/// object is a known option.
		/// </summary>
		private void OnPopupOptionClick(GameObject go)
		{
			PopupOptionActive(false);
			if (_popupOptionValues.ContainsKey(go))
			{
				_comparisonType = _popupOptionValues[go];
				UpdatePopupListText();
				SortData();
			}
		}
	}
}
