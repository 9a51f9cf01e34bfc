/*
 * Event payload for the chat panel that carries one optional value; the parameterless constructor
 * leaves it null.
 */
using System;
using Game.Core.Extension;
using Game.Core.Event;

namespace Game.Gui.Panel
{
  public sealed class PanelChatroomEvent : EventBase
  {
    private Object _value;

    public PanelChatroomEvent()
    {
    }

    public PanelChatroomEvent(object value)
    {
      _value = value;
    }

    public object Value
    {
      get
      {
        return _value;
      }
    }
  }
}
