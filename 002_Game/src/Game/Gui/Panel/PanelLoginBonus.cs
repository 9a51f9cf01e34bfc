/*
 * Shows a row of daily login rewards and marks which days are already claimed and which one is
 * today's. The owner supplies player data and design tables and then calls InitUI. InitUI loads
 * each slot's item from the table and marks earlier days as got. Two seconds later it highlights
 * the current streak day and enables closing. Pressing a slot shows a tooltip with its item and
 * amount until the press is released. Closing plays the Leaving tween group, and the end of that
 * tween becomes a UI_ON_CLOSE event.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Panel;
using Game.Form.Table;
using Game.Gui.Component;
using Game.Play.LoginBonus;
using UnityEngine;

namespace Game.Gui.Panel
{
	public sealed class PanelLoginBonusEvent : EventBase
	{
		private object _value;

		public PanelLoginBonusEvent()
		{
		}

		public PanelLoginBonusEvent(object value)
		{
			_value = value;
		}

		public object Value
		{
			get { return _value; }
		}
	}

	// ReSharper disable once InconsistentNaming
	public class PanelLoginBonus : PanelBase
	{
		/// <summary>
		/// Slot states: got shows the white mark with the dark overlay, today shows a red mark with
		/// no overlay plus a scale tween, and future hides both.
		/// </summary>
		private const int _STATUS_GOT = 1;
		private const int _STATUS_TODAY = 2;
		private const int _STATUS_FUTURE = 3;

		[SerializeField] private ItemIcon[] _itemIcons;
		[SerializeField] private UISprite[] _getSprite;
		[SerializeField] private UISprite[] _blackSprite;
		[SerializeField] private TweenScale[] _tweenScaleGet;
		[SerializeField] private GameObject[] _items;
		[SerializeField] private GameObject _closeArea;

		/// <summary>
		/// Tween players keyed by tweenGroup, collected in Awake including inactive children; only
		/// the first one per group is kept.
		/// </summary>
		private Dictionary<int, UIPlayTween> _tweens;

		private PlayerLoginBonus _playerLoginBonus;
		private LoginBonusDesignTable _loginBonusTable;
		private ItemDesignTable _itemTable;

		private List<int> _itemList;
		private List<int> _itemAmountList;

		public EventDispatcher<PanelLoginBonusEvent> Event { get; private set; }

		protected override void OnPanelAwake()
		{
			Event = new EventDispatcher<PanelLoginBonusEvent>();

			_tweens = new Dictionary<int, UIPlayTween>();
			var tweens = gameObject.GetComponentsInChildren<UIPlayTween>(true);
			foreach (var t in tweens)
			{
				if (_tweens.ContainsKey(t.tweenGroup))
				{
					TitanUtil.Log.Warn("Multiple 'UIPlayTween' components have the same tween group {0}", t.tweenGroup);
				}
				else
				{
					t.resetOnPlay = true;

					_tweens[t.tweenGroup] = t;

					// The finish handler is bound by method name with the group as its argument,
					// so renaming OnPlayTweenGroupFinished breaks this hook.
					var ed = new EventDelegate(this, "OnPlayTweenGroupFinished");
					ed.parameters[0] = new EventDelegate.Parameter(t.tweenGroup);
					EventDelegate.Add(t.onFinished, ed);
				}
			}

			for (var i = 0; i < _items.Length; i++)
			{
				_items[i].GetAddComponent<UIEventListener>().onPress = ItemOnPress;
			}
		}

		protected override void OnPanelStart()
		{
		}

		protected override void OnPanelUpdate()
		{
		}

		protected override void OnPanelEnable()
		{
			// The same loop indexes _blackSprite, so it needs at least as many entries as
			// _getSprite.
			for (var i = 0; i < _getSprite.Length; i++)
			{
				_getSprite[i].gameObject.SetActive(false);
				_blackSprite[i].gameObject.SetActive(false);
			}
		}

		protected override void OnPanelDisable()
		{
			gameObject.GetAddComponent<UJUIEventListener>().onClick = null;
		}

		protected override void OnPanelDestroy()
		{
			Event = null;
		}

		public void SetPlayerData(PlayerLoginBonus playerLoginBonus)
		{
			_playerLoginBonus = playerLoginBonus;
		}

		public void SetDesignTable(LoginBonusDesignTable loginBonusTable, ItemDesignTable itemTable)
		{
			_loginBonusTable = loginBonusTable;
			_itemTable = itemTable;
		}

		/// <summary>
		/// SetPlayerData and SetDesignTable must be called first, because all three steps read
		/// those fields.
		/// </summary>
		public void InitUI()
		{
			InitItemUI();
			InitItemStatus();

			var index = _playerLoginBonus.Streak;
			// Streak counts from 1 while slots count from 0. For example, streak 3 marks slots 0
			// and 1 as got and leaves slot 2 as future, and the coroutine then turns slot 2 into
			// today.
			StartCoroutine(PlayGetTween(index - 1));
		}

		public void PlayTweenGroup(PanelLoginBonusTweenGroup group, bool forward)
		{
			var groupValue = (int) group;
			if (_tweens.ContainsKey(groupValue))
			{
				_tweens[groupValue].Play(forward);
			}
			else
			{
				TitanUtil.Log.Warn("No 'UIPlayTween' component to play tween group {0}", groupValue);
			}
		}

		private void OnPlayTweenGroupFinished(int group)
		{
			// Only the Leaving group ends the panel; other groups finish without an event.
			if (group == (int) PanelLoginBonusTweenGroup.Leaving)
			{
				Event.Dispatch(PanelLoginBonusEventType.UI_ON_CLOSE);
			}
		}

		private IEnumerator PlayGetTween(int index)
		{
			yield return new WaitForSeconds(2.0f);

			SetItemStatus(index, _STATUS_TODAY);

			// The close area is wired only after the highlight, so the panel can't be closed
			// during the two-second wait.
			_closeArea.GetAddComponent<UJUIEventListener>().onClick = UIOnClick;
		}

		private void InitItemUI()
		{
			var groupID = _playerLoginBonus.GroupId;

			_itemList = new List<int>();
			_itemAmountList = new List<int>();

			for (var i = 0; i < _getSprite.Length; i++)
			{
				// Table days count from 1, so slot i reads day i + 1 of the player's group.
				var itemID = _loginBonusTable.GetItemId(groupID, i + 1);
				var itemAmount = _loginBonusTable.GetItemAmount(groupID, i + 1);

				SetItemIcon(i, itemID);
				_itemList.Add(itemID);
				_itemAmountList.Add(itemAmount);
			}
		}

		private void InitItemStatus()
		{
			var streak = _playerLoginBonus.Streak;

			for (var index = 0; index < _getSprite.Length; index++)
			{
				// The test is strictly below the streak, so the streak day itself starts as future
				// until PlayGetTween marks it.
				if (index + 1 < streak)
				{
					SetItemStatus(index, _STATUS_GOT);
				}
				else
				{
					SetItemStatus(index, _STATUS_FUTURE);
				}
			}
		}

		private void SetItemIcon(int index, int itemId)
		{
			_itemIcons[index].SetItemID(itemId);
		}

		private void SetItemStatus(int index, int status)
		{
			if (status == _STATUS_GOT)
			{
				_getSprite[index].color = Color.white;
				_getSprite[index].gameObject.SetActive(true);
				_blackSprite[index].gameObject.SetActive(true);
			}
			else if (status == _STATUS_TODAY)
			{
				_getSprite[index].color = Color.red;
				_getSprite[index].gameObject.SetActive(true);
				_blackSprite[index].gameObject.SetActive(false);

				_tweenScaleGet[index].PlayForward();
			}
			else if (status == _STATUS_FUTURE)
			{
				_getSprite[index].gameObject.SetActive(false);
				_blackSprite[index].gameObject.SetActive(false);
			}
		}

		private void UIOnClick(GameObject go)
		{
			PlayTweenGroup(PanelLoginBonusTweenGroup.Leaving, true);

			// Closes any tooltip still open from an item press.
			Core.Common.SingletonBase<Core.Scene.SceneGlobal>.Instance.CloseToolTip();
		}

		private void ItemOnPress(GameObject go, bool state)
		{
			if (state)
			{
				// The pressed object is matched against _items to find its slot; -1 means no
				// match, and then nothing is shown.
				var index = -1;
				for (var i = 0; i < _items.Length; i++)
				{
					if (go == _items[i].gameObject)
					{
						index = i;
					}
				}

				if (index != -1)
				{
					var itemId = _itemList[index];
					var ItemAmount = _itemAmountList[index];
					var data = _itemTable.GetDesignData(itemId);

					if (data != null)
					{
						string txt;
						// Items 1 and 2 put the amount before the name; all other items use name x
						// amount, so name Potion with amount 5 gives Potion x 5.
						if (itemId == 1 || itemId == 2)
						{
							txt = string.Format("{0} {1}", ItemAmount, data.name);
						}
						else
						{
							txt = string.Format("{0} x {1}", data.name, ItemAmount);
						}

						Core.Common.SingletonBase<Core.Scene.SceneGlobal>.Instance.ShowToolTip(txt);
					}
				}
			}
			else
			{
				// Releasing the press closes the tooltip whether or not one was shown.
				Core.Common.SingletonBase<Core.Scene.SceneGlobal>.Instance.CloseToolTip();
			}
		}
	}
}
