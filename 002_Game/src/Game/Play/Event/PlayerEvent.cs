/*
 * Client side of the server event protocol, which allows one triggering event at a time. A caller
 * registers a result handler, then polls or triggers. The server's reply arrives through
 * OnClientCmdReceived: a Result is parsed and held as the active event before the handler sees it,
 * and Empty only notifies the handler. FinishCurrentTriggeringEvent sends the active UID back and
 * clears it, which allows polling and triggering again.
 */
using System;
using TitanUtil;
using SolbeNix;

namespace Game.Play.Event
{
	public sealed class PlayerEvent
	{
		private EventTriggering _triggeringEvent;
		private IEventResultHandler _resultHandler;
		
		public PlayerEvent()
		{
			_triggeringEvent = new EventTriggering();
			_resultHandler = null;
		}
		
		public bool IsTriggering
		{
			get { return _triggeringEvent.IsActive; }
		}
		
		void TestEventResultHandler()
		{
			if (_resultHandler == null) throw new EventException(
				EventException.INVALID_EVENT_RESULT_HANDLER);
		}
		
		void TestTriggeringStatus(bool testValue)
		{
			// Throws BAD_TRIGGERING_STATUS, carrying the expected and actual values, when the
			// active state differs from the expected one.
			if (IsTriggering != testValue) throw new EventException(
				EventException.BAD_TRIGGERING_STATUS,
				testValue,
				IsTriggering);
		}
		
		/// <summary>
		/// on event result cmd received
		/// </summary>
		void OnEventResultReceived(string eventUID, uint eventID, string jsonResult)
		{
			// While an event is active, further results are dropped; a new result is kept only
			// after the current one is finished.
			if (IsTriggering)
			{
				Log.Warn("multiple/duplicated triggering results received, ignored");
				return;
			}
			
			// Save rejects an empty UID or JSON that fails to parse, and the handler is then not
			// called.
			if (!_triggeringEvent.Save(eventUID, eventID, jsonResult))
			{
				Log.Warn("save triggering result failed, ignored");
				return;
			}
			
			if (_resultHandler != null)
			{
				_resultHandler.OnEventResult(_triggeringEvent.Result);
			}
		}
		
		/// <summary>
		/// on empty cmd received
		/// </summary>
		void OnEventResultEmpty()
		{
			if (_resultHandler != null)
			{
				_resultHandler.OnEventEmpty();
			}
		}
		
		/// <summary>
		/// register event result handler
		/// </summary>
		public void RegisterEventResultHandler(IEventResultHandler handler)
		{
			_resultHandler = handler;
		}
		
		/// <summary>
		/// query lastest triggering event
		/// </summary>
		public void PollNextTriggeringEvent()
		{
			// Both start calls require no active event and a registered handler and throw
			// EventException otherwise. The reply is handled later, when the server command
			// arrives.
			TestTriggeringStatus(false);
			TestEventResultHandler();
			ServerRpc.PlayerEventServerCmd((uint)RpcRequestCmd.Poll, 0, string.Empty);
		}
		
		/// <summary>
		/// trigger an event
		/// </summary>
		public void TriggerEvent(uint eventID)
		{
			TestTriggeringStatus(false);
			TestEventResultHandler();
			ServerRpc.PlayerEventServerCmd((uint)RpcRequestCmd.Trigger, eventID, string.Empty);
		}
		
		/// <summary>
		/// finish event triggering
		/// </summary>
		public void FinishCurrentTriggeringEvent()
		{
			TestTriggeringStatus(true);
			// The UID is sent before Clear empties it.
			ServerRpc.PlayerEventServerCmd((uint)RpcRequestCmd.Finish, 0, _triggeringEvent.UID);
			_triggeringEvent.Clear();
		}
		
		// -----------------------------------------------------------------------
		
		/// <summary>
		/// on event/rpc cmd received
		/// </summary>
		public void OnClientCmdReceived(RpcReplyCmd cmd, uint event_id, string uid, string json_result)
		{
			switch (cmd)
			{
			case RpcReplyCmd.Result:
				OnEventResultReceived(uid, event_id, json_result);
				break;
			case RpcReplyCmd.Empty:
				OnEventResultEmpty();
				break;
			default:
				Log.Warn("unknown rpc cmd {0}", cmd);
				break;
			}
		}
		
		// -----------------------------------------------------------------------
		
		/// <summary>
		/// event triggering
		/// </summary>
		sealed class EventTriggering
		{
			public EventTriggering()
			{
				Clear();
			}
			
			public string UID
			{
				get;
				private set;
			}
			
			public EventResult Result
			{
				get;
				private set;
			}

			public bool IsActive
			{
				// An event is active exactly while a non-empty UID is stored.
				get { return !String.IsNullOrEmpty(UID); }
			}
			
			/// <summary>
			/// clear
			/// </summary>
			public void Clear()
			{
				UID = string.Empty;
				Result = null;
			}
			
			/// <summary>
			/// save event
			/// </summary>
			public bool Save(string eventUID, uint eventID, string jsonResult)
			{
				if (IsActive || string.IsNullOrEmpty(eventUID))
				{
					return false;
				}
				
				EventResult result = new EventResult();
				if (!result.DeserializeAndProcess(eventID, jsonResult))
				{
					return false;
				}
				
				// UID and Result are set only after parsing succeeds, so a failed save leaves the
				// slot inactive.
				UID = eventUID;
				Result = result;
				
				return true;
			}
		}
	}
}
