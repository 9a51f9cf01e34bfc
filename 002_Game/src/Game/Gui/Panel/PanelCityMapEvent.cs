/*
 * Event payload for the city map panel, holding one optional value such as a map id.
 */
using System;
using Game.Core.Extension;
using Game.Core.Event;

namespace Game.Gui.Panel {
  public sealed class PanelCityMapEvent : EventBase {
    private Object _value;

    public PanelCityMapEvent() {}

    public PanelCityMapEvent(object value) {
      _value = value;
    }

    public object Value {
      get {
        return _value;
      }
    }
  }
}
