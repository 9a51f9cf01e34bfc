/*
 * Extends the progress bar with an integer value in a min to max range, an optional formatted
 * label and animated moves to a target value. Setting value, min, max or valueFormat redraws at
 * once through UpdateValue. UpdateToValue with a non-zero duration starts a linear animation that
 * Update advances each frame. The animation dispatches UPDATE_TO_VALUE_DONE when it ends.
 */
using UnityEngine;
using Game.Core.Event;

namespace Game.Gui.Component {
	public class UIDynamicBar : UIProgressBar {
		#region properties

		public float duration;

		public UILabel valueLbl;

		[SerializeField]
		[HideInInspector]
		protected int _value;

		[HideInInspector]
		[SerializeField]
		protected int _maxValue;

		[HideInInspector]
		[SerializeField]
		protected int _minValue;

		[SerializeField]
		[HideInInspector]
		protected string _valueFormat;

		bool _update = false;
		float _updateFromValue;

		float _updateToValue;

		float _updatePerValue;

		float _dirtyDuration;

		EventDispatcher<UIDynamicBarEvent> _event;

		/// <summary>
		/// Created lazily on first access. OnDestroy nulls it, so a later access makes a new
		/// dispatcher with no listeners.
		/// </summary>
		public EventDispatcher<UIDynamicBarEvent> Event {
			get {
				if(_event == null) {
					_event = new EventDispatcher<UIDynamicBarEvent>();
				}
				return _event;
			}
			set {
				_event = value;
			}
		}

		public int value  {
			get
			{
				return _value;
			}
			set
			{
				UpdateValue(value);
			}
		}

		/// <summary>
		/// Changing a bound re-runs UpdateValue with the current value so the fill and label
		/// reflect the new range.
		/// </summary>
		public int max
		{
			get
			{
				return _maxValue;
			}
			set
			{
				_maxValue = value;
				UpdateValue(this.value);
			}
		}

		public int min
		{
			get
			{
				return _minValue;
			}
			set
			{
				_minValue = value;
				UpdateValue(this.value);
			}
		}

		public string valueFormat
		{
			get
			{
				return _valueFormat;
			}
			set
			{
				_valueFormat = value;
				UpdateValue(this.value);
			}
		}

		/// <summary>
		/// Setting this to false is what dispatches the done event. The instant path in
		/// UpdateToValue never touches it, so a zero duration sends no event.
		/// </summary>
		bool InUpdate { 
			get {
				return _update;
			}
			set {
				_update = value;
				if(!_update) {
					this.Event.Dispatch(UIDynamicBarEvent.UPDATE_TO_VALUE_DONE);
				}
			}
		}
		#endregion

		protected void Update() {
			OnUpdate();
		}

		protected void OnDestroy()
		{
			Event = null;
		}

		void OnUpdate() {
			if(!this.InUpdate) {
				return;
			}
			// Scaled Time.deltaTime is used, so the animation stops while Time.timeScale is 0.
			_dirtyDuration += Time.deltaTime;
			float currValue = _updateFromValue + _updatePerValue * _dirtyDuration;

			// At the end the bar snaps to the exact target, so rounding during the animation never
			// leaves it short.
			if(_dirtyDuration >= duration) {
				currValue = _updateToValue;
				UpdateValue(Mathf.RoundToInt(currValue));
				InUpdate = false;
				return;
			} 

			UpdateValue(Mathf.RoundToInt(currValue));
		}

		void StartUpdate(int val) {
			InUpdate = true;
			_updateFromValue = value;
			_updateToValue = val;
			// Going from 0 to 100 over 2 s gives 50 per second, so 0.5 s in the bar shows 25.
			// Starting again mid-animation begins from the currently shown rounded value.
			_updatePerValue = (val - value) / duration;
			_dirtyDuration = 0;
		}

		void UpdateValue(int val) {
			_value = val;
			if(max != 0) {
				// With min 0, max 200 and val 50, progress is 0.25. A max of 0 forces an empty
				// bar.
				float progress = (float)(val - min) / (max - min);
				base.value = progress;
			} else {
				base.value = 0.0f;
			}

			// The placeholders are replaced in the format text. For example, "[val]/[max]" with 50
			// and 200 becomes "50/200".
			if(valueLbl != null && !string.IsNullOrEmpty(valueFormat)) {
				string txt = valueFormat;
				txt = txt.Replace("[val]", value.ToString());
				txt = txt.Replace("[min]", min.ToString());
				txt = txt.Replace("[max]", max.ToString());
				valueLbl.text = txt;
			}
		}

		public void UpdateToValue(int val) {
			// A zero duration sets the value at once instead of dividing by zero in StartUpdate.
			if(duration == 0) {
				UpdateValue(val);
				return;
			}
			StartUpdate(val);
		}
	}

	public class UIDynamicBarEvent : EventBase {
		public const int UPDATE_TO_VALUE_DONE = 1;
	}
}
