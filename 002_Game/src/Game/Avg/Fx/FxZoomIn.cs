using System.Collections.Generic;
using UnityEngine;
using Game.Core.Extension;

namespace Game.Avg.Fx {
	/// <summary>
	/// Scales objects up by zoomScale and back, each over zoomTime. The scale an object had before
	/// its first zoom is kept until it is reverted.
	/// </summary>
	public sealed class FxZoomIn : MonoBehaviour {
		public float zoomScale = 1.2f;
		public float zoomTime = 0.3f;

		private Dictionary<GameObject, Vector3> _originalScales = new Dictionary<GameObject, Vector3>();

		public void ZoomIn(GameObject go) {
			if (!_originalScales.ContainsKey(go))
				_originalScales.Add(go, go.transform.localScale);
			TweenTo(go, _originalScales[go] * zoomScale);
		}

		/// <summary>
		/// An object that is not zoomed is left as it is.
		/// </summary>
		public void ZoomRevert(GameObject go) {
			if (!_originalScales.ContainsKey(go))
				return;
			Vector3 scale = _originalScales[go];
			_originalScales.Remove(go);
			if (go != null)
				TweenTo(go, scale);
		}

		public void ZoomRevertAll() {
			foreach (GameObject go in new List<GameObject>(_originalScales.Keys))
				ZoomRevert(go);
		}

		private void TweenTo(GameObject go, Vector3 scale) {
			TweenScale tween = go.GetAddComponent<TweenScale>();
			tween.from = go.transform.localScale;
			tween.to = scale;
			tween.duration = zoomTime;
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}
}
