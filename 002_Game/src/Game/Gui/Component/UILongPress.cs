/*
 * Raises a LONG_PRESS event on its dispatcher when a press on this object is held for the set
 * duration without a drag starting. It relies on the OnPress and OnDragStart messages the UI event
 * system sends to the object, and times the hold in Update. Listeners get the pressed GameObject
 * in the event.
 */
using Game.Core.Event;
using UnityEngine;

namespace Game.Gui.Component {
    public class UILongPress : MonoBehaviour
    {
        public float duration = 1.0f;

        private EventDispatcher<UILongPressEvent> _event;

        public EventDispatcher<UILongPressEvent> Event
        {
            get
            {
                if (_event == null)
                {
                    _event = new EventDispatcher<UILongPressEvent>();
                }

                return _event;
            }
            set
            {
                _event = value;
            }
        }

        private float _time = 0.0f;

        private bool _isPressed = false;

        void Update()
        {
            if (_isPressed == true)
            {
                // Scaled time is used, so the hold doesn't advance while Time.timeScale is 0.
                _time += Time.deltaTime;
                if (_time >= duration)
                {
                    // The flag is cleared before dispatching, so one hold fires only once. A new
                    // press is needed to fire again.
                    _isPressed = false;
                    Event.Dispatch(UILongPressEvent.LONG_PRESS, new UILongPressEvent(gameObject));
                }
            }
        }

        void OnDestroy()
        {
            UnInit();
        }

        /// <summary>
        /// Only a press resets the timer. A release just stops the counting.
        /// </summary>
        void OnPress(bool isPressed)
        {
            if (isPressed) _time = 0.0f;
            _isPressed = isPressed;
        }

        /// <summary>
        /// Starting a drag cancels the pending long press.
        /// </summary>
        void OnDragStart()
        {
            _isPressed = false;
        }

        /// <summary>
        /// Dropping the dispatcher discards all listeners. Any later access to Event creates a new
        /// empty one.
        /// </summary>
        void UnInit()
        {
            Event = null;
        }
    }

    public class UILongPressEvent : EventBase
    {
        public const int LONG_PRESS = 1;

        public UILongPressEvent(GameObject target)
        {
            this.target = target;
        }

        public GameObject target { get; private set; }
    }
}
