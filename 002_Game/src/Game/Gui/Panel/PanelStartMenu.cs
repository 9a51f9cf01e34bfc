/*
 * Declares the map screen panel, which forwards chat button clicks as PanelMapEvent, passes
 * incoming chat messages to a marquee and configures a calendar found among its children. It also
 * declares a value-carrying event type for the start menu. Event and the calendar reference are
 * set in OnPanelAwake, so the public methods depend on Awake having run.
 */
using System.Collections.Generic;
using UnityEngine;

using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Gui.Panel;

namespace Game.Gui.Panel
{
	public sealed class PanelStartMenuEvent : EventBase
	{
		public PanelStartMenuEvent()
		{
			
		}
		
		public PanelStartMenuEvent(object value)
		{
			_value = value;
		}
		
		/// <summary>
		/// An untyped payload; the constructor without arguments leaves it null.
		/// </summary>
		private object _value;
		public object Value
		{
			get
			{
				return _value;
			}
		}
	}
	
	public class PanelMapui : PanelBase
	{
		[SerializeField] private UIButton _chatButton;
        [SerializeField] private Chatroom.CRUIMarquee _chatMarquee;
		private Game.Gui.Component.UICalendar _uiCalendar;
		public PanelMapui()
		{
		}
		
		public EventDispatcher<PanelMapEvent>	Event
        {
            get;
            private set;
        }
		
		protected override void OnPanelAwake()
		{
			_uiCalendar = GetComponentInChildren<Game.Gui.Component.UICalendar>();
			_chatButton.gameObject.GetAddComponent<UIEventListener>().onClick = ChatOnClick;
			Event = new EventDispatcher<PanelMapEvent>();
		}

		protected override void OnPanelStart()
		{
		}

		protected override void OnPanelUpdate()
		{
		}

		protected override void OnPanelEnable()
		{
		}

		protected override void OnPanelDisable()
		{
		}

		protected override void OnPanelDestroy()
		{
			// On shutdown the dispatcher is left in place; otherwise UnInit sets Event to null.
			if (GameRuntime.IsShuttingDown)
				{
					return;
				}
				
				UnInit();
		}
		
		public void SetCalendarInfo(Game.Form.Table.DateDesignTable dateTbl, Game.Form.Table.IconDesignTable iconTbl, Game.Form.Table.SysMsgDesignTable sysMsgTbl, int day)
		{
			// The tables go in before the day. _uiCalendar is null when GetComponentInChildren
			// found no UICalendar during Awake.
			_uiCalendar.SetDesignTable(dateTbl, iconTbl, sysMsgTbl);
			_uiCalendar.SetCalendar(day);
		}
		
		public void PlayChatMessage(List<Chatroom.ChatMessage> list)
		{
            _chatMarquee.ReceiveMessage(list);
		}
		
		private void ChatOnClick(GameObject go)
		{
			Event.Dispatch ((int)PanelMapEvent.EventType.ChatBtnOnClick, new PanelMapEvent ());
		}
		
		private void UnInit()
		{
			Event = null;
		}
	}
	
	public sealed class PanelMapEvent : EventBase
	{
		public enum EventType
		{
			ChatBtnOnClick = 1
		}
		
		public PanelMapEvent()
		{
			
		}
	}
}
