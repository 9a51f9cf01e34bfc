/*
 * Event payload for clothes events; holds one optional value, which is null when built without an
 * argument.
 */
using UnityEngine;
using Game.Core.Event;
using Game.Core.Common;

namespace Game.Play.Clothes
{
    public sealed class ClothesEvent : EventBase
    {
        private object _value;

        public ClothesEvent() { }
        public ClothesEvent(object value) { _value = value; }

        public object Value {
            get { return _value; }
        }
    }
}
