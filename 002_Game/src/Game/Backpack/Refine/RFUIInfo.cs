/*
 * Shows the refine panel: the chosen item's level, exp, evolve and stats, a row of slots for the
 * items to be consumed, and the exp and gold cost. Confirm, selection and long-press input are
 * raised as RFUIInfoEvent through Event. Init runs once from Awake or OnEnable and builds the
 * slot, icon and tweener tables from the scene children. InitUI clears everything on each enable
 * and at the start of DataBind. PlayAnimaion chains the tweens in this order: slot flashes, slot
 * moves with sound, the selected-item flash, the full-panel flash, then the caller's callback.
 */
using UnityEngine;
using Game.Core.Event;
using Game.Form.Row;
using Game.Gui.Component;
using Game.Backpack.Stash;
using Game.Play;
using Game.Play.Currency;
using Game.Form;
using Game.Form.Table;
using Game.Core.Extension;

namespace Game.Backpack.Refine
{
	public sealed class RFUIInfo : MonoBehaviour
	{
		class ConsumeItem
		{
			public ItemIcon itemIcon;
			public GameObject bg;
			
			public VrItem sourceItem;

			/// <summary>
			/// Reads the icon's activeInHierarchy, which SetItemData toggles, so this is also false
			/// while any parent is inactive.
			/// </summary>
			public bool HasItem { get { return itemIcon.gameObject.activeInHierarchy; } }
			
			public void SetItemData(ItemDesignData itemData)
			{
				if (itemData == null) {
					itemIcon.SetEmpty();
				} else {
					itemIcon.SetItemData(itemData);
				}
				
				itemIcon.gameObject.SetActive(itemData != null);
			}
		}

		
		/// <summary>
		/// Pure red, used for the cost label when the player's gold is below the cost.
		/// </summary>
		readonly Color COLOR_CONSUME_MONEY_OVER = new Color(1, 0, 0);
		
		[SerializeField] private ItemIcon selectedItem;

		[SerializeField] private UILabel expLbl;
		[SerializeField] private TweenColor expTween;

		[SerializeField] private UILabel nameLbl;
		[SerializeField] private UILabel lvLbl;
		[SerializeField] private UILabel evolveLbl;
		[SerializeField] private UILabel evolveRangeLbl;

		[SerializeField] private UILabel attackLbl;
		[SerializeField] private UILabel precisionLbl;
		[SerializeField] private UILabel dodgeLbl;
		[SerializeField] private UILabel luckLbl;

		[SerializeField] private Transform consumeItemsParent;
		
		[SerializeField] private UILabel consumeExpLbl;
		[SerializeField] private UILabel consumeMoneyLbl;
		
		[SerializeField] private UIButton confirmBtn;
		[SerializeField] private GameObject selectionBtn;
		
		[SerializeField] private GameObject hasEvolveItemSpr;
		
		/// <summary>
		/// Long-press listeners are attached to the slots only when this is above zero.
		/// </summary>
		[SerializeField] private float longPressDuration;
		
		[SerializeField] private UJUIPlaysound _flySound;
		
		private EventDispatcher<RFUIInfoEvent> _event;
		
		private Player _player;
		
		private Color _colorConsumeMoneyOri;

		private ConsumeItem[] _consumeItems;
		
		private RFUITweener[] _consumeItemMoveTws;
		private RFUITweener[] _consumeItemLightTws;
		private RFUITweener _selectedItemTw;
		private RFUITweener _fullTw;
		
		/// <summary>
		/// Holds the full length of the array passed to DataBind, even when it is longer than the
		/// slot count, and decides whether the confirm button shows.
		/// </summary>
		private int _consumeItemCount;
		
		private bool _initDone;
		
		/// <summary>
		/// Created lazily; UnInit sets it to null, so the next access yields a fresh dispatcher
		/// with no listeners.
		/// </summary>
		public EventDispatcher<RFUIInfoEvent> Event
		{
			get
			{
				if (_event == null)
					_event = new EventDispatcher<RFUIInfoEvent>();
				return _event;
			}
			set
			{
				_event = value;
			}
		}
		
		public Player Player
		{
			set { _player = value; }
		}

		void Awake()
		{
			if (!_initDone)
				Init();
		}
		
		void OnEnable()
		{
			if (!_initDone)
				Init();
			
			InitUI();
		}

		void OnDestroy()
		{
			UnInit();
		}
		
		void Init()
		{
			if (_initDone)
				return;
			_initDone = true;

			Transform transform = null;

			// There is one slot per child of consumeItemsParent, and child i must be named
			// consume_item_01, consume_item_02 and so on, because the Find result is used without
			// a null check.
			_consumeItems = new ConsumeItem[consumeItemsParent.childCount];
			_consumeItemMoveTws = new RFUITweener[consumeItemsParent.childCount];
			_consumeItemLightTws = new RFUITweener[consumeItemsParent.childCount];

			for (int i = 0; i < _consumeItems.Length; ++i) {
				Transform itemTrans = consumeItemsParent.Find(string.Format ("consume_item_{0}", (i+1).ToString ("00")));
				ConsumeItem item = new ConsumeItem ();

				transform = itemTrans.Find ("item_icon");
				if (transform != null) {
					item.itemIcon = transform.GetComponent<ItemIcon>();
					
					TweenPosition tw = transform.gameObject.GetComponent<TweenPosition>();
					// Records the icon's layout position as the tween start, so the move tween
					// begins from where the icon sits.
					tw.from = transform.transform.localPosition;
					
					_consumeItemMoveTws[i] = transform.gameObject.GetAddComponent<RFUITweener>();
				}
				
				transform = itemTrans.Find ("02_sprite_itembg");
				if (transform != null) {
					item.bg = transform.gameObject;
				}
				
				_consumeItems[i] = item;
				
				// Needs the item_icon child to have been found above, since itemIcon is used
				// directly.
				transform = item.itemIcon.transform.Find("07_sprite_white");
				if (transform != null) {
					_consumeItemLightTws[i] = transform.gameObject.GetAddComponent<RFUITweener>();
				}

				// A click on any slot raises the same REQUEST_SELECTION as the selection button.
				itemTrans.gameObject.GetAddComponent<UIEventListener>().onClick = OnSelectionClick;
				if (longPressDuration > 0) {
					UILongPress com = itemTrans.gameObject.GetAddComponent<UILongPress>();
					com.duration = longPressDuration;
					com.Event.AddListener(UILongPressEvent.LONG_PRESS, OnItemBtnLongPress);
				}
			}
			
			transform = selectedItem.transform.Find("07_sprite_white");
			if (transform != null) {
				_selectedItemTw = transform.gameObject.GetAddComponent<RFUITweener>();
			}

			transform = this.transform.Find("07_sprite_white");
			if (transform != null) {
				_fullTw = transform.gameObject.GetAddComponent<RFUITweener>();
			}

			confirmBtn.gameObject.GetAddComponent<UIEventListener>().onClick = OnConfirmBtnClick;
			selectionBtn.GetAddComponent<UIEventListener>().onClick = OnSelectionClick;

			// Keeps the label's designed colour so InitUI and DataBind can restore it after it has
			// been turned red.
			_colorConsumeMoneyOri = consumeMoneyLbl.color;
			
			hasEvolveItemSpr.SetActive (false);
		}

		void UnInit()
		{
			if (_initDone)
			{
				_consumeItems = null;
				_consumeItemMoveTws = null;
				_consumeItemLightTws = null;
				_selectedItemTw = null;
				_fullTw = null;
				_consumeItemCount = 0;
				_initDone = false;
			}

			Event = null;
		}
		
		void InitUI()
		{
			selectedItem.SetEmpty();

			expLbl.text = lvLbl.text = nameLbl.text = string.Empty;
			evolveLbl.text = attackLbl.text = evolveRangeLbl.text = string.Empty;
			precisionLbl.text = luckLbl.text = dodgeLbl.text = string.Empty;
			
			consumeExpLbl.text = consumeMoneyLbl.text = string.Empty;
			consumeMoneyLbl.color = _colorConsumeMoneyOri;
			
			// Every slot must have had its move and light tweeners found in Init, and so must the
			// full and selected tweeners, because they are reset without null checks.
			for (int i = 0; i < _consumeItems.Length; ++i) {
				_consumeItems[i].SetItemData(null);
			}
			
			for (int i = 0; i < _consumeItemMoveTws.Length; ++i) {
				_consumeItemMoveTws[i].Reset();
			}
			
			for (int i = 0; i < _consumeItemLightTws.Length; ++i) {
				_consumeItemLightTws[i].Reset();
			}
			
			_fullTw.Reset();
			_selectedItemTw.Reset();
		}
		
		/// <summary>
		/// Does nothing for a null item and leaves the current display as it is. Otherwise it
		/// resets the UI and then fills it from item.
		/// </summary>
		public void DataBind(VrItem item, VrItem[] consumeItems, int consumeExp, int consumeMoney)
		{
			if (item == null)
				return;

			InitUI ();

			selectedItem.SetItemData (item.itemDesignData);

			expLbl.text = RefineDefine.FormatExp (item.exp, item.maxExp);
			// At full exp the colour tween runs. Otherwise the tween stops and the colour is set
			// back to white, since the tween may have left it tinted.
			if (item.exp == item.maxExp) {
				expTween.enabled = true;
			} else {
				expLbl.color = Color.white;
				expTween.enabled = false;
			}
			
			nameLbl.text = item.itemDesignData.name;
			lvLbl.text = RefineDefine.FormatLV (item.lv, item.maxLv);
			
			evolveLbl.text = RefineDefine.FormatEvolve (item.evolve, item.maxEvolve);
			evolveRangeLbl.text = RefineDefine.FormatEvolveRange (item.itemDesignData.rare);
			
			// stat
			attackLbl.text = item.attack.ToString();
			precisionLbl.text = item.precision.ToString();
			dodgeLbl.text = item.dodge.ToString();
			luckLbl.text = item.luck.ToString();
			
			// consume
			_consumeItemCount = 0;
			
			bool existsCanEvolveItem = false;
			if (consumeItems != null) {
				_consumeItemCount = consumeItems.Length;
				
				// Bounded by both arrays: 7 items with 5 slots shows 5, while _consumeItemCount
				// stays 7. CanEvolve stops being checked once one shown item returns true.
				for (int i = 0; i < consumeItems.Length && i < _consumeItems.Length; ++i) {
					if (!existsCanEvolveItem) {
						existsCanEvolveItem = VrItem.CanEvolve (item, consumeItems [i]);
					}
					
					_consumeItems [i].sourceItem = consumeItems [i];
					_consumeItems [i].SetItemData (consumeItems [i].itemDesignData);

				}
			}

			// The evolve marker is hidden when the item is already at its max evolve.
			if (existsCanEvolveItem && item.evolve >= item.maxEvolve)
				existsCanEvolveItem = false;

			hasEvolveItemSpr.SetActive (existsCanEvolveItem);

			confirmBtn.gameObject.SetActive (_consumeItemCount > 0);

			consumeExpLbl.text = consumeExp.ToString();
			consumeMoneyLbl.text = consumeMoney.ToString();
			
			// With no player set, the label keeps its original colour; otherwise it turns red when
			// the gold balance is less than consumeMoney.
			if (_player != null
			    && _player.PlayerCurrency.Balance (CurrencyType.Gold) < consumeMoney) {
				consumeMoneyLbl.color = COLOR_CONSUME_MONEY_OVER;
			} else {
				consumeMoneyLbl.color = _colorConsumeMoneyOri;
			}
		}
		
		/// <summary>
		/// Does nothing before Init. Each stage counts callbacks over every tweener in its array,
		/// not just slots that show items. With 5 slots, the move stage starts on the fifth light
		/// completion and the selected flash starts on the fifth move completion.
		/// </summary>
		public void PlayAnimaion(System.Action cb)
		{
			if (!_initDone)
				return;

			System.Action cbFullLight = delegate() {
				if (cb != null)
					cb();
			};
			
			System.Action cbSelectedLight = delegate() {
				_fullTw.PlayTweener(cbFullLight);
			};
			
			int comsumeMoveFinished = 0;
			int comsumeMoveCount = _consumeItemMoveTws.Length;
			System.Action cbComsumeMove = delegate() {
				comsumeMoveFinished ++;
				if (comsumeMoveFinished < comsumeMoveCount)
					return;
					
				_selectedItemTw.PlayTweener(cbSelectedLight);
			};
			
			int comsumeLightFinished = 0;
			int comsumeLightCount = _consumeItemLightTws.Length;
			System.Action action = delegate() {
				comsumeLightFinished ++;
				if (comsumeLightFinished < comsumeLightCount)
					return;
					
				for (int i = 0; i < _consumeItemMoveTws.Length; ++i) {
					_consumeItemMoveTws[i].PlayTweener(cbComsumeMove);
				}

				if (_flySound != null)
				{
					_flySound.Play();
				}
			};
			
			for (int i = 0; i < _consumeItemLightTws.Length; ++i) {
				_consumeItemLightTws[i].PlayTweener(action);
			}
		}
		
		void OnConfirmBtnClick(GameObject go)
		{
			Event.Dispatch (RFUIInfoEvent.REQUEST_CONFIRM, new RFUIInfoEvent ());
		}
		
		void OnSelectionClick(GameObject go)
		{
			Event.Dispatch (RFUIInfoEvent.REQUEST_SELECTION, new RFUIInfoEvent ());
		}
		
		/// <summary>
		/// Matches the pressed object against each slot's transform (the icon's parent) and
		/// dispatches that slot's sourceItem.
		/// </summary>
		void OnItemBtnLongPress(UILongPressEvent evt)
		{		
			GameObject go = evt.target;
			if (go == null)
				return;
			
			int idx = -1;
			for (int i = 0; i < _consumeItems.Length; ++i) {
				if (go == _consumeItems[i].itemIcon.transform.parent.gameObject)
					idx = i;
			}
			
			if (idx != -1)
				Event.Dispatch (RFUIInfoEvent.ITEM_LONG_PRESS, new RFUIInfoEvent (_consumeItems[idx].sourceItem));
		}

	}

}
