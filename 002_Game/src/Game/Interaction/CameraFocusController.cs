/*
 * Moves and zooms an orthographic camera smoothly toward a target set by SetFocus, or back to its
 * starting position and size after Reset. Each frame, Update lerps the local position and
 * orthographicSize by Time.deltaTime * _speed of the remaining gap, so the motion eases out.
 */
using UnityEngine;

namespace Game.Interaction
{
    public class CameraFocusController : MonoBehaviour
    {
        private Vector3 _targetPos;
        private Camera _camera;
		private Vector3 _startPos;
		private float _startSize;
		private float _targetSize;

		private float _speed = 2.0f;

        void Awake()
        {
            _camera = gameObject.GetComponent<Camera>();
			_startSize = _camera.orthographicSize;
			_targetSize = _camera.orthographicSize;
			_startPos = transform.localPosition;
			_targetPos = transform.localPosition;

        }

        // Update is called once per frame
        void Update()
        {
            if(_targetPos == transform.position)
            {
			    return;
            }

			// At 60 fps the step is 2/60, about 0.033 of the gap, so about 3% of the remaining
			// distance is covered each frame.
			float orthographicSize = Mathf.Lerp (_camera.orthographicSize, _targetSize, Time.deltaTime * _speed);
			_camera.orthographicSize = orthographicSize;

			Vector3 transPos = Vector3.Lerp (transform.localPosition, _targetPos, Time.deltaTime * _speed);
			transform.localPosition = transPos;
        }

		public void SetFocus(float x, float y, float size)
        {		
            // z is always set to 0.
            _targetPos = new Vector3(x,y,0);
			_targetSize = size;
        }

		/// <summary>
		/// Restores the targets captured in Awake; Update then eases back toward them.
		/// </summary>
		public void Reset()
		{
			_targetPos = _startPos;
			_targetSize = _startSize;
		}

    }
}
