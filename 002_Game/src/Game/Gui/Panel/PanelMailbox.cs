/*
 * Lists the player's mail in a recycling scroll grid and forwards button presses and tween
 * completions as events. A fixed set of MailItem views is bound to mail list entries by index.
 * SetMailList binds the views from the top, and the grid calls back whenever a view scrolls into a
 * new position. Each bound view shows the subject and content from the mail design table, the
 * attached item, the read state and the time left before the mail expires fourteen days after its
 * timestamp. The panel opens empty and shows rows once the owner passes a list.
 */
using System.Collections.Generic;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Panel;
using UnityEngine;


namespace Game.Gui.Panel
{
	public sealed class PanelMailboxEvent : EventBase
	{
		private object _value;

		public PanelMailboxEvent()
		{
		}

		public PanelMailboxEvent(object value)
		{
			_value = value;
		}

		public object Value
		{
			get { return _value; }
		}
	}

	public class PanelMailbox : PanelBase
	{
		[SerializeField] private UIButton _homeButton;
		[SerializeField] private UIButton _receiveAllButton;
		[SerializeField] private UILabel _capacityLabel;
		/// <summary>
		/// Pooled views that are rebound to different mail indices as the grid scrolls.
		/// </summary>
		[SerializeField] private List<Game.Gui.Component.MailItem> _mailItemList;
		[SerializeField] private GameObject _mailItem;
		[SerializeField] private UICustomGrid _grid;

		private Form.Table.MailDesignTable _mailTable;
		private Form.Table.SysMsgDesignTable _sysMsgTable;
		private Dictionary<int, UIPlayTween> _tweens;
		private List<Play.Mail.Mail> _mailList;

		public EventDispatcher<PanelMailboxEvent> Event { get; private set; }

		//-------------------------------------------------------------------------------------------------
		// Panel logic
		//-------------------------------------------------------------------------------------------------

		protected override void OnPanelAwake()
		{
			Event = new EventDispatcher<PanelMailboxEvent>();

			_receiveAllButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = ReceiveAllButtonOnClick;
			_receiveAllButton.gameObject.GetAddComponent<UJUIEventListener>().cdTime = 1.0f;
			_homeButton.gameObject.GetAddComponent<UJUIEventListener>().onClick = HomeButtonOnClick;

			for (var i = 0; i < _mailItemList.Count; i++)
			{
				_mailItemList[i].gameObject.GetAddComponent<UJUIEventListener>().onClick =
					ListButtonOnClick;
			}

			_tweens = new Dictionary<int, UIPlayTween>();
			// Unlike the login bonus panel, this search skips inactive children, so tweens under
			// inactive objects are not collected.
			var tweens = gameObject.GetComponentsInChildren<UIPlayTween>();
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

					var ed = new EventDelegate(this, "OnPlayTweenGroupFinished");
					ed.parameters[0] = new EventDelegate.Parameter(t.tweenGroup);
					EventDelegate.Add(t.onFinished, ed);
				}
			}

			// The grid calls OnGridDragChange to rebind a view when it moves to another mail
			// index.
			_grid.onDragChangeItem = OnGridDragChange;
		}

		protected override void OnPanelStart()
		{
		}

		protected override void OnPanelEnable()
		{
			// Each enable starts empty, and rows appear only after the owner calls SetMailList.
			SetMailList(null);
		}

		protected override void OnPanelDisable()
		{
		}

		protected override void OnPanelUpdate()
		{
		}

		protected override void OnPanelDestroy()
		{
			Event = null;
		}

		public void SetDesignTable(Form.Table.MailDesignTable mailTable, Form.Table.SysMsgDesignTable sysMsgTable)
		{
			_mailTable = mailTable;
			_sysMsgTable = sysMsgTable;
		}

		public void PlayTweenGroup(PanelScheduleTweenGroup group, bool forward)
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
			// Every group's finish is forwarded with the group number as Value, and listeners tell
			// the groups apart by that value.
			Event.Dispatch(PanelMailboxEventType.PLAY_TWEEN_FINISHED,
				new PanelMailboxEvent(group));
		}

		public void SetMailList(List<Play.Mail.Mail> list)
		{
			_mailList = list;

			for (var i = 0; i < _mailItemList.Count; i++)
			{
				_mailItemList[i].gameObject.SetActive(false);
			}

			// With null, all views stay hidden and the label shows zero against the fixed capacity
			// of 50.
			if (list == null)
			{
				_capacityLabel.text = string.Format("0 / {0}", 50.ToString());
				return;
			}

			// Pooled view i is bound to mail i, and ItemDataBind hides any view past the end of
			// the list.
			for (var i = 0; i < _mailItemList.Count; i++)
			{
				var customScrollViewListItem = _mailItemList[i].gameObject.GetComponent<UICustomScrollViewItem>();
				ItemDataBind(i, customScrollViewListItem);
			}

			var textTmp = string.Format("{0} / {1}", list.Count.ToString(), 50.ToString());
			_capacityLabel.text = textTmp;

			// The scroll view is looked up on the grid's parent, and its position is reset before
			// the grid is laid out again.
			var uiCustomScrollView = _grid.gameObject.transform.parent.GetComponent<UICustomScrollView>();
			uiCustomScrollView.ResetPosition();
			_grid.Reposition();
		}

		public void SetRead(int index, bool read)
		{
			// Only views currently bound to index are updated; _mailList's read flag is not
			// changed here.
			for (var i = 0; i < _mailItemList.Count; i++)
			{
				var uiCustomScrollView = _mailItemList[i].gameObject.GetComponent<UICustomScrollViewItem>();
				if (uiCustomScrollView != null && uiCustomScrollView.Index == index)
				{
					_mailItemList[i].SetRead(read);
				}
			}
		}

		private bool ItemDataBind(int itemIdx, UICustomScrollViewItem scrollViewItem)
		{
			var mailItem = scrollViewItem.GetComponent<Game.Gui.Component.MailItem>();
			// Returns false only when the view has no MailItem or no list is set; an out-of-range
			// index returns true with the view hidden.
			if (mailItem == null || _mailList == null)
				return false;

			var ofb = (itemIdx >= 0) && (itemIdx < _mailList.Count);
			if (ofb)
			{
				// If the mail's format has no design row, the subject and content are left empty.
				var row = _mailTable.GetDesignData(_mailList[itemIdx].format);
				mailItem.SetSubject(row == null ? string.Empty : row.subject);
				mailItem.SetContent(row == null ? string.Empty : row.content);
				mailItem.SetItemIcon(_mailList[itemIdx].itemId);
				mailItem.SetItemData(_mailList[itemIdx].itemData, _mailList[itemIdx].amount);
				mailItem.SetRead(_mailList[itemIdx].read);
				// Seconds since the Unix epoch, on the same scale as the mail's timestamp.
				var nowDateTime = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
				// Time left is fourteen days (1,209,600 s) minus the mail's age; a negative value
				// means the mail has expired.
				var timeLeft = (60*60*24*14) - (nowDateTime - _mailList[itemIdx].timestamp);
				// These system-message texts are format strings that take the count as {0}; the
				// seconds text and the expired text are used as they are.
				var day = _sysMsgTable.GetDesignData(614).text;
				var hour = _sysMsgTable.GetDesignData(615).text;
				var minute = _sysMsgTable.GetDesignData(616).text;
				var seconds = _sysMsgTable.GetDesignData(617).text;
				var passed = _sysMsgTable.GetDesignData(618).text;
				if (timeLeft < 0)
				{
					mailItem.SetDeadline(passed);
				}
				else
				{
					var lDays = timeLeft / (60*60*24);
					var lHours = timeLeft / (60*60);
					var lMinutes = timeLeft / (60);
					// The largest unit whose count is above one is shown, with the count
					// truncated. For example, a mail aged 13 days 5 hours has 68,400 s left: days
					// is 0.79 and fails, hours is 19 and passes, so the hour text is formatted
					// with 19. Exactly one day left shows 24 hours because the test is strict.
					if (lDays > 1.0f)
					{
						mailItem.SetDeadline(string.Format(day, (int)lDays));
					}
					else if(lHours > 1.0f)
					{
						mailItem.SetDeadline(string.Format(hour, (int)lHours));
					}
					else if (lMinutes > 1.0f)
					{
						mailItem.SetDeadline(string.Format(minute, (int)lMinutes));
					}
					else
					{
						mailItem.SetDeadline(seconds);
					}
				}
			}

			scrollViewItem.gameObject.SetActive(ofb);

			return true;
		}

		//-------------------------------------------------------------------------------------------------
		// Button click handle
		//-------------------------------------------------------------------------------------------------

		private void ReceiveAllButtonOnClick(GameObject go)
		{
			Event.Dispatch(PanelMailboxEventType.RECEIVE_ALL_ON_CLICK, new PanelMailboxEvent());
		}

		private void HomeButtonOnClick(GameObject go)
		{
			Event.Dispatch(PanelMailboxEventType.HOME_ON_CLICK, new PanelMailboxEvent());
		}

		private void ListButtonOnClick(GameObject go)
		{
			var customScrollViewListItem = go.GetComponent<UICustomScrollViewItem>();
			if (customScrollViewListItem == null)
			{
				return;
			}

			var index = customScrollViewListItem.Index;
			// Index -1 marks an unbound view, and clicks on mail already read dispatch nothing.
			if (index != -1 && !_mailList[index].read)
			{
				Event.Dispatch(PanelMailboxEventType.MAIL_ON_CLICK, new PanelMailboxEvent(index));
			}
		}

		private bool OnGridDragChange(int idx, UICustomScrollViewItem scrollViewItem)
		{
			// For an index outside the list the grid gets false, and the view is not bound.
			if (idx < 0 || idx >= _mailList.Count)
			{
				return false;
			}

			ItemDataBind(idx, scrollViewItem);
			return true;
		}
	}
}
