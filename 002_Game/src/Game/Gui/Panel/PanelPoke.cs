/*
 * Shows a grid of poke slots plus a featured item, driven by a PokeInfo. Its slot list holds the
 * slots already poked, in order, and its item list holds their rewards in the same order, followed
 * by the rewards for the slots still unpoked. A click on a slot is reported through Event as
 * PokeSlot with a 1-based slot number. The owner then calls SetNewPokedSlot to flip that slot,
 * ShowAllUnPoked to reveal the rest, and PokeFinished to play the leave tween. The Enter and Leave
 * tweens block input while they run, and Leave is reported only after its tween ends.
 */
using UnityEngine;
using System.Collections.Generic;

using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Component;
using Game.Core.Gui.Panel;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play.Mission;
using Game.Gui;
using Game.Gui.Component;

namespace Game.Gui.Panel
{
	public class PanelPoke : PanelBase
	{
		#region Private Inner Types

		/// <summary>
		/// These values double as NGUI tween group numbers: Init disables child tweeners in groups
		/// 1 and 2 and builds one UIPlayTween for each.
		/// </summary>
		private enum TweenGroup
		{
			Enter = 1,
			Leave = 2
		}
		#endregion
		
		#region Public Properties

		public EventDispatcher<PanelPokeEvent> Event
		{
			get;
			private set;
		}
		#endregion

		#region Private Fields

		[SerializeField] private PokeItem _gpItem;
		/// <summary>
		/// Index i holds slot number i + 1, so every slot number taken from PokeInfo is used as
		/// slotId - 1.
		/// </summary>
		[SerializeField] private PokeItem[] _pokeItem = new PokeItem[9];
		[SerializeField] private UILabel _pokeCount;
		[SerializeField] private UIButton _closeButton;

		private bool _isInitDone;
		/// <summary>
		/// _isEntering and _isLeaving are set while the matching tween plays; both click handlers
		/// ignore input until the tween's finish callback clears them.
		/// </summary>
		private bool _isEntering;
		private bool _isLeaving;
		private PokeInfo _pokeInfo;
		private Dictionary<TweenGroup, UIPlayTween> _uiPlayTween;
		private ItemDesignTable _itemTbl;
		#endregion

		#region Public Methods

		public PanelPoke()
		{
		}

		#endregion
		
		public void SetDesignTable(ItemDesignTable itemTbl)
		{
			_itemTbl = itemTbl;
		}
		
		public void SetPokeInfo(PokeInfo pokeInfo)
		{
			_pokeInfo = pokeInfo;
			InitializeUI();
		}
		
		/// <summary>
		/// Precondition: the PokeInfo given to SetPokeInfo must already hold the new slot and its
		/// reward as its last entries. RotateNextSlot reads item[slot.Count - 1], and the counter
		/// shows slot.Count.
		/// </summary>
		public void SetNewPokedSlot(int slotID)
		{
			RotateNextSlot(slotID);
			SetCount();
		}

		public void ShowAllUnPoked()
		{
			ShowAndRotateAllUnPokedSlotItem();
		}
		
		public void PokeFinished()
		{
			PanelLeave();
		}
		
		#region Panel Life Cycle Methods
		protected override void OnPanelAwake()
		{
			_isInitDone = false;
			Event = new EventDispatcher<PanelPokeEvent>();
		}

		protected override void OnPanelStart()
		{
		}

		protected override void OnPanelUpdate()
		{
		}

		/// <summary>
		/// Init does its work only once, but PanelEnter replays the Enter tween on every enable.
		/// </summary>
		protected override void OnPanelEnable()
		{
			Init();
			PanelEnter();
		}

		protected override void OnPanelDisable()
		{
		}

		protected override void OnPanelDestroy()
		{
			// During shutdown UnInit is skipped, so Event, the table and PokeInfo keep their
			// references.
			if (GameRuntime.IsShuttingDown)
			{
				return;
			}
			
			UnInit();
		}
		#endregion

		#region Event Handlers
		private void PokeSlotOnClick(GameObject go)
		{
			if (_isEntering || _isLeaving)
			{
				return;
			}
			
			// Slot numbers start at 1, so 0 means the clicked object matched no slot's top icon
			// and nothing is dispatched.
			int slotID = 0;
			for (int i = 0; i < _pokeItem.Length; ++i)
			{
				if (_pokeItem[i].TopIcon.gameObject == go)
				{
					slotID = i + 1;
					break;
				}
			}
			
			if (slotID == 0)
			{
				return;
			}
			
			Event.Dispatch((int)PanelPokeEvent.EventType.PokeSlot, new PanelPokeEvent(slotID));
		}
		
		private void CloseButtonOnClick(GameObject go)
		{
			if (_isEntering || _isLeaving)
			{
				return;
			}
			
			// Close is reported as a PokeSlot event with Value 0, a slot number PokeSlotOnClick
			// never sends, so listeners tell the two apart by Value.
			Event.Dispatch((int)PanelPokeEvent.EventType.PokeSlot, new PanelPokeEvent(0));
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Called from SetPokeInfo, so SetDesignTable must come first; with a null table every step
		/// returns without drawing.
		/// </summary>
		private void InitializeUI()
		{
			SetGPItem();
			SetCount();
			SetPokedSlotItemOpened();
		}

		private void RotateNextSlot(int slotID)
		{
			if (_pokeInfo == null || _itemTbl == null)
			{
				return;
			}
			
			int historyPokeCount = _pokeInfo.slot.Count;
			if (historyPokeCount <= 0)
			{
				return;
			}
			
			// The newest reward is the last one recorded. Example: after the third poke,
			// slot.Count is 3, so item[2] is placed in _pokeItem[slotID - 1] and flipped.
			int itemId = _pokeInfo.item[historyPokeCount - 1].id;
			int itemAmount = _pokeInfo.item[historyPokeCount - 1].amount;
			ItemDesignData itemData = _itemTbl.GetDesignData(itemId);
			_pokeItem[slotID - 1].SetItemInfo(itemData, itemAmount);
			_pokeItem[slotID - 1].RotateItem();
		}

		private void UpdateCountInfo(int slotID)
		{
			SetCount();
		}

		private void SetGPItem()
		{
			if (_pokeInfo == null || _itemTbl == null)
			{
				return;
			}
			
			int itemId = _pokeInfo.gp.id;
			int itemAmount = _pokeInfo.gp.amount;

			ItemDesignData itemData = _itemTbl.GetDesignData(itemId);
			
			_gpItem.SetItemInfo(itemData, itemAmount);
			_gpItem.SetItemOpened();
		}
		
		private void SetCount()
		{
			if (_pokeInfo == null || _itemTbl == null)
			{
				return;
			}
			
			int historyPokeCount = _pokeInfo.slot.Count;
			int totalPokeCount = _pokeInfo.count;
			_pokeCount.text = string.Format("{0}/{1}", historyPokeCount, totalPokeCount);
		}
		
		private void SetPokedSlotItemOpened()
		{
			if (_pokeInfo == null || _itemTbl == null)
			{
				return;
			}

			for (int i = 0; i < _pokeInfo.slot.Count; ++i)
			{
				// Stops as soon as the item list is shorter than the slot list, so a slot without
				// a recorded reward stays closed, along with every later one.
				if (i > _pokeInfo.item.Count - 1)
				{
					return;
				}
				
				int slotId = _pokeInfo.slot[i];
				int itemId = _pokeInfo.item[i].id;
				int itemAmount = _pokeInfo.item[i].amount;
				
				ItemDesignData itemData = _itemTbl.GetDesignData(itemId);

				_pokeItem[slotId - 1].SetItemInfo(itemData, itemAmount);
				_pokeItem[slotId - 1].SetItemOpened();
			}
		}

		private void ShowAndRotateAllUnPokedSlotItem()
		{
			if (_pokeInfo == null || _itemTbl == null)
			{
				return;
			}
			
			List<int> pokedSlot = _pokeInfo.slot;
			
			List<int> unPokedSlot = new List<int>();
			for (int i = 0; i < _pokeItem.Length; ++i)
			{
				int slotId = i + 1;
				if (pokedSlot.Contains(slotId))
				{
					continue;
				}
				
				unPokedSlot.Add(slotId);
			}
			
			List<int> random = new List<int>();
			// Each pass picks a random remaining slot and removes it, giving a shuffled order;
			// size is captured up front because unPokedSlot shrinks inside the loop.
			for (int i = 0, size = unPokedSlot.Count; i < size; ++i)
			{
				int ri = UnityEngine.Random.Range(0, unPokedSlot.Count);
				int item = unPokedSlot[ri];
				random.Add(item);
				unPokedSlot.RemoveAt(ri);
			}
			
			int historyPokeCount = pokedSlot.Count;
			List<RewardItem> rewardItems = _pokeInfo.item;
			// The rewards after the poked history go to the shuffled slots in order. Example: with
			// slots 2 and 5 poked, the other seven slots are shuffled and receive item[2] through
			// item[8], so item needs nine entries.
			for (int i = 0; i < random.Count; ++i)
			{
				int slotId = random[i];
				
				int itemId = rewardItems[i + historyPokeCount].id;
				int itemAmount = rewardItems[i + historyPokeCount].amount;
				ItemDesignData itemData = _itemTbl.GetDesignData(itemId);
				
				_pokeItem[slotId - 1].SetItemInfo(itemData, itemAmount);
				_pokeItem[slotId - 1].RotateItem();
			}
		}
		
		private void Init()
		{
			if (_isInitDone)
			{
				return;
			}
			
			_isEntering = false;
			_isLeaving = false;
			// A PokeInfo passed in before the first enable is replaced here, so SetPokeInfo has to
			// be called after the panel has been enabled.
			_pokeInfo = new PokeInfo();

			for (int i = 0; i < _pokeItem.Length; ++i)
			{
				_pokeItem[i].TopIcon.gameObject.GetAddComponent<UIEventListener>().onClick = PokeSlotOnClick;
			}

			_closeButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = CloseButtonOnClick;

			UITweener[] uiTweeners = GetComponentsInChildren<UITweener>();
			for (int i = 0; i < uiTweeners.Length; ++i)
			{
				// Child tweeners in the Enter or Leave group are disabled so they run only when
				// the matching UIPlayTween built below plays them.
				if (System.Enum.IsDefined(typeof(TweenGroup), uiTweeners[i].tweenGroup))
				{
					uiTweeners[i].enabled = false;
				}
			}
			
			_uiPlayTween = new Dictionary<TweenGroup, UIPlayTween>();
			foreach(TweenGroup group in System.Enum.GetValues(typeof(TweenGroup)))
			{
				_uiPlayTween.Add(group, gameObject.AddComponent<UIPlayTween>());
			}
			
			foreach(TweenGroup group in _uiPlayTween.Keys)
			{
				UIPlayTween uiPlayTween = _uiPlayTween[group];
				// includeChildren lets each UIPlayTween drive the tweeners under this object that
				// carry its group number, and resetOnPlay restarts them from the beginning each
				// time.
				uiPlayTween.includeChildren = true;
				uiPlayTween.tweenGroup = (int)group;
				uiPlayTween.resetOnPlay = true;
			}
			
			_isInitDone = true;
		}
		
		private void UnInit()
		{
			Event = null;
			_itemTbl = null;
			_pokeInfo = null;
			
			if (_uiPlayTween != null)
			{
				_uiPlayTween.Clear();
				_uiPlayTween = null;
			}
		}
		
		private void PanelEnter()
		{
			_isEntering = true;
			transform.localScale = Vector3.one;
			
			System.Action Cb_PanelEnterOnFinished = ()=>
			{
				_isEntering = false;
			};
			
			PlayTweenGroup(TweenGroup.Enter, true, Cb_PanelEnterOnFinished);
		}
		
		private void PanelLeave()
		{
			// Leave is dispatched only from the tween's finish callback, so the owner learns that
			// the exit animation has ended, not merely that it began.
			_isLeaving = true;
			
			System.Action Cb_PanelExitOnFinished = ()=>
			{
				_isLeaving = false;
				Event.Dispatch((int)PanelPokeEvent.EventType.Leave, new PanelPokeEvent());
			};
			
			PlayTweenGroup(TweenGroup.Leave, true, Cb_PanelExitOnFinished);
		}
		
		private void ChangeUISpriteAtlasAndIcon(UISprite uiSprite, int iconID)
		{
			if (iconID == 0)
			{
				return;
			}
			
			AssignAtlasCtrl uiSpriteAtlasCtrl = uiSprite.gameObject.GetAddComponent<AssignAtlasCtrl>();
			if (uiSpriteAtlasCtrl != null)
			{
				uiSpriteAtlasCtrl.SetIconAtlasById(iconID);
			}
		}
		
		private void PlayTweenGroup(TweenGroup group, bool forward = true, System.Action cb = null)
		{
			if (!_uiPlayTween.ContainsKey(group))
			{
				TitanUtil.Log.Warn("Unknown tween group to play {0}", group);
				return;
			}

			UIPlayTween uiPlayTween = _uiPlayTween[group];
			
			// The final true adds the handler as one-shot, so each call's callback runs once and
			// handlers do not pile up over repeated enters or leaves.
			EventDelegate.Add(uiPlayTween.onFinished, delegate() {
				if (cb != null)
				{
					cb();
				}
			}, true);
			
			uiPlayTween.Play(forward);
		}
		#endregion
	}

	public sealed class PanelPokeEvent : EventBase
	{
		public enum EventType
		{
			PokeSlot = 1,
			Leave = 2,
		}
		
		public PanelPokeEvent()
		{
			_value = null;
		}
		
		public PanelPokeEvent(object value)
		{
			_value = value;
		}
		
		private object _value;
		public object Value
		{
			get
			{
				return _value;
			}
		}
	}
}
