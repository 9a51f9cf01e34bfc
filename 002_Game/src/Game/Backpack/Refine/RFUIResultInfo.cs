/*
 * Shows the outcome of a refine by comparing the old and new item. It shows the old values beside
 * the new values with their increments, a star row for evolve, an exp bar that fills level by
 * level, and a success or great-success effect. Init runs once; OnEnable and DataBind reset the
 * view. DataBind fills the labels and starts the exp bar at once. PlayAnimaion chains the
 * selected-item flash, then the new stars and increment rows, then the result effect, then the
 * callback and sound. A full-screen collider dispatches TOUCH.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Core.Event;
using Game.Gui.Component;
using Game.Core.Form;
using Game.Form.Row;
using Game.Form.Table;
using Game.Backpack.Stash;
using Game.Core.Extension;

namespace Game.Backpack.Refine
{
	public sealed class RFUIResultInfo : MonoBehaviour
	{
		private const string STAR_ON = "sprite_star";
		private const string STAR_OFF = "sprite_star_bg";

		[SerializeField] private ItemIcon selectedItem;
		[SerializeField] private UILabel nameLbl;

		[SerializeField] private UILabel oriLvMaxLbl;
		[SerializeField] private RFUIResultInfoIncr newLvMax;

		[SerializeField] private UILabel oriLvLbl;
		[SerializeField] private RFUIResultInfoIncr newLv;

		[SerializeField] private UIDynamicBar expBar;

		/// <summary>
		/// The inspector can resize these, and starsBg is indexed over stars.Length, so it must be
		/// at least as long as stars.
		/// </summary>
		[SerializeField] private UISprite[] stars = new UISprite [8];
		[SerializeField] private UISprite[] starsBg = new UISprite [8];

		[SerializeField] private UILabel oriAttackLbl;
		[SerializeField] private RFUIResultInfoIncr newAttack;

		[SerializeField] private UILabel oriPrecisionLbl;
		[SerializeField] private RFUIResultInfoIncr newPrecision;

		[SerializeField] private UILabel oriDodgeLbl;
		[SerializeField] private RFUIResultInfoIncr newDodge;

		[SerializeField] private UILabel oriLuckLbl;
		[SerializeField] private RFUIResultInfoIncr newLuck;
		
		[SerializeField] private GameObject successAni;
		[SerializeField] private GameObject GreatSuccessAni;
		
		[SerializeField] private UJUIPlaysound successSound;

		private EventDispatcher<RFUIResultInfoEvent> _event;
		private DesignTableManager _designTbls;
		
		private RFUITweener _selectedItemTw;
		private RFUITweener[] _starTws;
		
		private List<RFUIResultInfoIncr> _incrs;
		/// <summary>
		/// Only Success and GreatSuccess have an effect; any other result shows none.
		/// </summary>
		private Dictionary<RefineResult, RFUIResultInfoSuccess> _resultAni;
		private RFUIResultInfoSuccess _currResultAni;
		
		private int _oldEvolve;
		private int _newEvolve;
		
		/// <summary>
		/// These fields track the exp bar as it is stepped: the level being drawn and the target
		/// level, the start value and the final exp.
		/// </summary>
		private int _expBarItemRare;
		private int _expBarCurrLv;
		private int _expBarLastLv;
		private int _expBarCurrValue;
		private int _expBarLastValue;
		
		private bool _initDone;
		
		public EventDispatcher<RFUIResultInfoEvent> Event
		{
			get
			{
				if (_event == null)
					_event = new EventDispatcher<RFUIResultInfoEvent>();
				return _event;
			}
			set
			{
				_event = value;
			}
		}
		
		public DesignTableManager DesignTbls
		{
			set { _designTbls = value; }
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
			
			transform = selectedItem.transform.Find("07_sprite_white");
			if (transform != null) {
				_selectedItemTw = transform.gameObject.GetAddComponent<RFUITweener>();
			}

			_starTws = new RFUITweener[stars.Length];
			
			for (int i = 0; i < stars.Length; ++i) {
				_starTws[i] = stars[i].gameObject.GetAddComponent<RFUITweener>();
			}
			
			_incrs = new List<RFUIResultInfoIncr>();
			_incrs.Add(newLvMax);
			_incrs.Add(newLv);
			_incrs.Add(newAttack);
			_incrs.Add(newPrecision);
			_incrs.Add(newDodge);
			_incrs.Add(newLuck);
			
			_resultAni = new Dictionary<RefineResult, RFUIResultInfoSuccess>();
			_resultAni.Add(RefineResult.Success, successAni.gameObject.GetAddComponent<RFUIResultInfoSuccess>());
			_resultAni.Add(RefineResult.GreatSuccess, GreatSuccessAni.gameObject.GetAddComponent<RFUIResultInfoSuccess>());
			
			// The collider is sized to the UIRoot's manual width and height so that a tap anywhere
			// hits it. Without a UIRoot no touch listener is attached.
			BoxCollider collider = gameObject.GetAddComponent<BoxCollider>();
			UIRoot root = NGUITools.FindInParents<UIRoot>(this.transform);
			if (root != null) {
				collider.size = new Vector3(root.manualWidth, root.manualHeight);
				collider.gameObject.GetAddComponent<UIEventListener>().onClick = OnTouch;
			}
		}

		void UnInit()
		{
			if (_initDone)
			{
				_selectedItemTw = null;
				_starTws = null;
				
				_incrs.Clear();
				_incrs = null;

				_resultAni.Clear();
				_resultAni = null;
				_currResultAni = null;

				_newEvolve = 0;

				_initDone = false;
			}

			Event = null;
		}
		
		void InitUI()
		{
			if (!_initDone)
				return;
			
			if (_selectedItemTw != null)
				_selectedItemTw.Reset();
			
			for (int i = 0; i < _starTws.Length; ++i) {
				// Staggers the stars: star 0 gets 1.0 and star 3 gets 1.3.
				_starTws[i].startDelay = 1.0f + 0.1f * i;
				_starTws[i].Reset();
				
				stars[i].enabled = false;
				starsBg[i].enabled = false;
			}
			
			for (int i = 0; i < _incrs.Count; ++i) {
				_incrs[i].Reset();
			}
			
			foreach (RefineResult key in _resultAni.Keys) {
				_resultAni[key].Reset();
				_resultAni[key].gameObject.SetActive(false);
			}

			_currResultAni = null;
			_oldEvolve = 0;
			_newEvolve = 0;
		}
		
		/// <summary>
		/// When either item is null, the labels and exp bar are skipped, but the result effect is
		/// still chosen and shown.
		/// </summary>
		public void DataBind(RefineResult result, VrItem oldItem, VrItem newItem)
		{		
			InitUI();
			
			if (oldItem != null && newItem != null) {
				selectedItem.SetItemData(newItem.itemDesignData);
				
				nameLbl.text = oldItem.itemDesignData.name;
				
				oriLvMaxLbl.text = oldItem.maxLv.ToString();
				oriLvLbl.text = oldItem.lv.ToString();
				
				oriAttackLbl.text = oldItem.attack.ToString();
				oriPrecisionLbl.text = oldItem.precision.ToString();
				oriDodgeLbl.text = oldItem.dodge.ToString();
				oriLuckLbl.text = oldItem.luck.ToString();
				
				for (int i = 0; i < stars.Length; ++i) {
					// Background stars run up to the new item's evolveMax. Stars the item already
					// had are snapped to their end state, so only new ones animate. For example,
					// going from evolve 2 to 3 lights stars 0 and 1 now, and star 2 animates
					// later.
					starsBg[i].enabled = i < newItem.itemDesignData.evolveMax;
				
					if (i < oldItem.evolve) {
						stars[i].enabled = true;
						stars[i].alpha = 1.0f;
						stars[i].spriteName = STAR_ON;
						
						_starTws[i].SetTweenToEnd();
					} else {
						stars[i].enabled = false;
					}
				}
				
				_oldEvolve = oldItem.evolve;
				_newEvolve = newItem.evolve;
				
				// Each row gets the new value and the difference new minus old; for example,
				// attack 40 to 55 gives 55 and 15.
				newLvMax.DataBind(newItem.maxLv, newItem.maxLv - oldItem.maxLv);
				newLv.DataBind(newItem.lv, newItem.lv - oldItem.lv);
				newAttack.DataBind(newItem.attack, newItem.attack - oldItem.attack);
				newPrecision.DataBind(newItem.precision, newItem.precision - oldItem.precision);
				newDodge.DataBind(newItem.dodge, newItem.dodge - oldItem.dodge);
				newLuck.DataBind(newItem.luck, newItem.luck - oldItem.luck);
				
				_expBarItemRare = newItem.itemDesignData.rare;
				_expBarCurrLv = oldItem.lv;
				_expBarLastLv = newItem.lv;
				
				_expBarCurrValue = oldItem.exp;
				_expBarLastValue = newItem.exp;
				
				OnExpBarUpdateStart();
			}
			
			if (_resultAni.ContainsKey(result)) {
				_currResultAni = _resultAni[result];
				_currResultAni.gameObject.SetActive(true);
			}
		}

		public void PlayAnimaion(System.Action cb)
		{
			System.Action cbResultAni = delegate() {
				if (cb != null)
					cb();
				
				if (successSound != null)
				{
					successSound.Play();
				}
			};
			
			int valueFinished = 0;
			// Counts one callback per new star plus one per increment row; going from evolve 2 to
			// 3 with six rows gives 7.
			int valueCount = (_newEvolve - _oldEvolve) + _incrs.Count;
			System.Action cbValue = delegate() {
				valueFinished ++;
				if (valueFinished < valueCount)
					return;
					
				if (_currResultAni != null) {
					_currResultAni.PlayAnimation(cbResultAni);
				} else {
					cbResultAni();
				}
			};
			
			System.Action action = delegate() {
				for (int i = 0; i < _starTws.Length; ++i) {
					if (i >= _oldEvolve && i < _newEvolve) {
						stars[i].alpha = 0.0f;
						stars[i].spriteName = STAR_ON;
						stars[i].enabled = true;
						_starTws[i].PlayTweener(cbValue);
					}
				}
				for (int i = 0; i < _incrs.Count; ++i) {
					_incrs[i].PlayAnimation(cbValue);
				}
			};
			
			// Needs the 07_sprite_white child under selectedItem, because _selectedItemTw is used
			// without a null check here.
			_selectedItemTw.PlayTweener(action);
		}

		void OnTouch(GameObject go)
		{
			Event.Dispatch (RFUIResultInfoEvent.TOUCH, new RFUIResultInfoEvent ());
		}
		
		/// <summary>
		/// Draws one level of the bar. The minimum is the threshold from table entry lv-1 (0 at
		/// level 1), the maximum is entry lv, both by rarity, and it fills to the smaller of that
		/// maximum and the final exp. For example, at level 1 with a max of 100 and a final exp of
		/// 250, it fills 0 to 100, then moves on to level 2.
		/// </summary>
		void ExpBarUpdate()
		{
			if (_designTbls == null) {
				OnExpBarUpdateDone(null);
				return;
			}
			
			RefineOtherDesignTable table = _designTbls.GetDesignTable<RefineOtherDesignTable>();
			RefineOtherDesignData curr = (_expBarCurrLv - 1) > 0 ? table.GetDesignData (_expBarCurrLv - 1) : null;
			RefineOtherDesignData next = table.GetDesignData (_expBarCurrLv);
			if (next == null) {
				OnExpBarUpdateDone(null);
				return;
			}
			
			int v = _expBarCurrValue;
			// Table entry 0 is never read, because curr is only looked up when lv-1 is above 0.
			int currMax = curr == null ? 0 : curr.GetLvUp (_expBarItemRare);
			int nextMax = next.GetLvUp (_expBarItemRare);
			int update = Mathf.Min (nextMax, _expBarLastValue);
			
			expBar.value = v;
			expBar.min = currMax;
			expBar.max = nextMax;
			expBar.UpdateToValue (update);
		}

		/// <summary>
		/// The listener stays attached until OnExpBarUpdateDone reaches the target level.
		/// </summary>
		void OnExpBarUpdateStart()
		{
			expBar.Event.AddListener(UIDynamicBarEvent.UPDATE_TO_VALUE_DONE, OnExpBarUpdateDone);
			
			ExpBarUpdate();
		}
		
		/// <summary>
		/// Also called directly with null when the table or the level's data is missing. It then
		/// steps the level on without drawing until the target is reached. Each step carries the
		/// bar's end value in as the next level's start.
		/// </summary>
		void OnExpBarUpdateDone(UIDynamicBarEvent evt)
		{
			if (_expBarCurrLv == _expBarLastLv) {
				expBar.Event.RemoveListener(UIDynamicBarEvent.UPDATE_TO_VALUE_DONE, OnExpBarUpdateDone);
				return;
			}
			
			_expBarCurrLv ++;
			_expBarCurrValue = expBar.value;
			
			ExpBarUpdate();
		}
	}

}
