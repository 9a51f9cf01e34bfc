using UnityEngine;
using Game.Core.Event;
using Game.Avg.Event;

namespace Game.Avg.Fx {
	/// <summary>
	/// Fades the widget or panel on this object in (alpha 0 to 1) or out (1 to 0) over fadeTime and
	/// reports the end with FADE_IN or FADE_OUT. At rest the object is hidden at full alpha, so
	/// showing it covers at once.
	/// </summary>
	public sealed class FxFade : MonoBehaviour {
		public float fadeTime = 0.5f;

		public EventDispatcher<FxFadeEvent> Event = new EventDispatcher<FxFadeEvent>();

		private UIRect _rect;
		private float _from;
		private float _to;
		private float _curTime;
		private bool _fading;

		public bool IsFading {
			get { return _fading; }
		}

		public void FadeIn() {
			Begin(0f, 1f);
		}

		public void FadeOut() {
			Begin(1f, 0f);
		}

		/// <summary>
		/// Ends a running fade without reporting it and puts the object back at rest.
		/// </summary>
		public void FadeStop() {
			_fading = false;
			Rest();
		}

		void Update() {
			if (!_fading)
				return;

			_curTime += Time.deltaTime;
			float factor = fadeTime > 0f ? Mathf.Clamp01(_curTime / fadeTime) : 1f;
			Rect.alpha = Mathf.Lerp(_from, _to, factor);
			if (factor < 1f)
				return;

			_fading = false;
			bool fadeIn = _to > _from;
			// A finished fade-out leaves the object at rest before listeners hear of it.
			if (!fadeIn)
				Rest();
			Event.Dispatch(fadeIn ? FxFadeEvent.FADE_IN : FxFadeEvent.FADE_OUT, new FxFadeEvent());
		}

		private UIRect Rect {
			get {
				if (_rect == null)
					_rect = GetComponent<UIRect>();
				return _rect;
			}
		}

		private void Begin(float from, float to) {
			gameObject.SetActive(true);
			_from = from;
			_to = to;
			_curTime = 0f;
			_fading = true;
			Rect.alpha = from;
		}

		private void Rest() {
			Rect.alpha = 1f;
			gameObject.SetActive(false);
		}
	}
}
