/*
 * Shakes a transform's local position for shakeTime seconds. Play records the start position and
 * Update runs a step every frame. Each step either waits out restTime or jumps to a new random
 * offset scaled by shakeCurve. At the end, Stop restores the position and FINISH is dispatched.
 */
using UnityEngine;
using Game.Core.Event;
using Game.Avg.Event;

namespace Game.Avg.Fx {
	public sealed class FxCameraShake : MonoBehaviour {
		public AnimationCurve shakeCurve;
		
		public float shakeTime = 2.0f;
		public float restTime = 0.02f;
		public float rangeX = 20f;
		public float rangeY = 20f;
				
		private Transform _target;
		private Vector3 _originalPos;
		
		private bool _startShake = false;
		private float _curShakeTime = 0.0f;
		private float _curRestTime = 0.0f;
		
		public EventDispatcher<FxCameraShakeEvent> Event = new EventDispatcher<FxCameraShakeEvent>();
		
		void Awake() {
			
		}
		
		void Update() {
			if (!_startShake)
				return;
			
			CameraShake();
		}

		public void Play(Transform target) {
			// A running shake is stopped first so its target returns to its own start position.
			if (_startShake) {
				Stop();
			}
			
			_target = target;
			_originalPos = target.localPosition;
			
			_curShakeTime = 0.0f;
			_curRestTime = 0.0f;
			
			_startShake = true;
		}
		
		public void Stop() {
			if (!_startShake)
				return;

			_startShake = false;
			_target.localPosition = _originalPos;
		}

		private void CameraShake() {

			if (_curRestTime > 0.0f) {
				_curRestTime -= Time.deltaTime;
			} else {
				// The curve is sampled at 0 to 1 of elapsed/shakeTime. Offsets are
				// added to the original position.
				float offsetX = Random.Range(0.0f, rangeX) * shakeCurve.Evaluate(_curShakeTime / shakeTime);
				float offsetY = Random.Range(0.0f, rangeY) * shakeCurve.Evaluate(_curShakeTime / shakeTime);
				
				_target.localPosition = new Vector3(
					_originalPos.x + offsetX, 
					_originalPos.y + offsetY, 
					_target.localPosition.z);
				
				// At 60 fps, about 0.0167 s per frame, a 0.02 s rest lasts two frames, so a new
				// offset is set every third frame.
				_curRestTime = restTime;
			}

			_curShakeTime += Time.deltaTime;
			if (_curShakeTime >= shakeTime) {
				Stop();
				
				// dispatch complete
				Event.Dispatch(FxCameraShakeEvent.FINISH, new FxCameraShakeEvent());
			}
		}
	}
}
