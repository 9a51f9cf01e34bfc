/*
 * Routes events of one class, TEvent, to handlers registered per integer event type. Each event
 * type maps to a single multicast delegate, built with Delegate.Combine and Delegate.Remove.
 * Dispatch stamps the event type onto the event and invokes that delegate, which calls the
 * handlers in the order they were added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Core.Event
{
public class EventDispatcher<TEvent> where TEvent : EventBase
{
	#region Public Function
	
	#region Life Cycle Function
	
	public EventDispatcher()
	{
		
	}
	#endregion
	
	#region Public Function
	
	public void Dispatch(int eventType) 
	{
		// TEvent needs a public parameterless constructor for Activator to build it.
		TEvent evt = (TEvent)Activator.CreateInstance(typeof(TEvent));
        Dispatch(eventType, evt);
	}
    public void Dispatch(int eventType, TEvent evt)
	{
		if (evt == null) {
			return ;
		}
        evt.EventType = eventType;
		// A type with no handlers, or whose handlers were all removed, holds null and is skipped.
		if (this[eventType] != null) {
			Action<TEvent> func = (Action<TEvent>)this[eventType];
			func(evt);
		}
	}
	public void AddListener(int eventType, Action<TEvent> handler)
	{
		// Combining with a null entry returns the handler itself; adding the same handler twice
		// makes it run twice per dispatch.
		var d = Delegate.Combine(this[eventType], handler);
		this[eventType] = d;
	}
	
	public void RemoveListener(int eventType, Action<TEvent> handler)
	{
		if (HasListener(eventType, handler)) {
			// Remove takes out only the last matching occurrence.
			var d = Delegate.Remove(this[eventType], handler);
			this[eventType] = d;
		}
	}
	
	public bool HasListener(int eventType, Action<TEvent> handler)
	{
		var d = this[eventType];
		if (d != null) {
			foreach (var i in d.GetInvocationList()) {
				// Delegate equality compares the target object and the method, so the same method
				// bound to another instance does not match.
				if (i.Equals(handler)) {
					return true;
				}
			}
		}
		return false;
	}

	// Forms for callers that name the event type; T is TEvent itself.
	public void AddListener<T>(int eventType, Action<TEvent> handler) where T : TEvent
	{
		AddListener(eventType, handler);
	}

	public void RemoveListener<T>(int eventType, Action<TEvent> handler) where T : TEvent
	{
		RemoveListener(eventType, handler);
	}

	public bool HasListener<T>(int eventType, Action<TEvent> handler) where T : TEvent
	{
		return HasListener(eventType, handler);
	}
	#endregion
	#endregion
	
	#region Private Variable
	Dictionary<int, Delegate> _listeners = new Dictionary<int, Delegate>();	
	#endregion
	
	#region Private Property
	/// <summary>
	/// Gets or sets the event handlers of this dispatcher with the specified eventType.
	/// </summary>
	private Delegate this[int eventType]
	{
		//  return the event handlers associated with an event
		get {
			// Reading an unknown type inserts a null entry, so HasListener and Dispatch also grow
			// the dictionary.
			if (!_listeners.ContainsKey(eventType)) {
				_listeners.Add(eventType, null);				
			}
			return _listeners[eventType];
		}        
        set { _listeners[eventType] = value; }
    }
	#endregion
}
}
