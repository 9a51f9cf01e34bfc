/*
 * Feeds the character Animator's float parameters PosX and PosY so the gaze follows the finger.
 * Each frame it turns the screen touch into a -1..1 target relative to the character's on-screen
 * center and eases the parameters toward it. SettingCenterPos computes that center only once, in
 * Start, so SetCamera must be called before then for the offset to apply.
 */
using UnityEngine;

using Game.Core.Common;
using Game.Core.Form;
using Game.Core.Model.Character;
using Game.Form.Table;
using Game.Form.Row;

namespace Game.Interaction
{
    /// <summary>
    /// 人物视线跟随控制器，根据触摸的位置控制人物视线转向
    /// </summary>
    public class LookAtController : MonoBehaviour {
        public enum Mode {
            Horizontal,
            Vertical
        }

        /// <summary>
        /// Vertical turns the screen axes a quarter turn: screen y drives PosX and negated x drives
        /// PosY.
        /// </summary>
        public Mode mode;
        public Transform centerPos;

        private CharCtrl _controller;
        private Animator _animator;

        private Vector2 _centerOffset;
        private Vector2 _fingerPos;
        private float _lastTouchTime;
        private bool _touchDown;
        private Camera _camera;

        public float returnToDefault = 3f;
        public float sensitive = 1f;
        public float blendSpeed = 5f;

        private void Awake() {
            _controller = gameObject.GetComponent<CharCtrl>();
            if (_controller == null) {
                TitanUtil.Log.Error("{0} CharController doesn't exist.", gameObject.name);
                return;
            }

            _animator = _controller.Animator;
            if (_animator == null) {
                TitanUtil.Log.Error("{0} Animator doesn't exist.", gameObject.name);
            }
        }

        private void Start() {
            SettingCenterPos();
        }

        private void Update() {
            // Once the finger has been up for more than returnToDefault seconds since the last
            // touch, the target returns to center.
            if (Time.time - _lastTouchTime > returnToDefault && _touchDown && !GameInputHelper.IsKeepingTouch()) {
                _touchDown = false;
                Reset();
            }

            if (GameInputHelper.IsKeepingTouch()) {
                Vector3 inputPos = GameInputHelper.GetScreenPosition();
                // Maps the screen position to -1..1 on each axis, then subtracts the center
                // offset. A touch at the right edge gives x = 1, and the middle gives 0 before the
                // offset.
                _fingerPos = new Vector2(inputPos.x / Screen.width, inputPos.y / Screen.height) * 2 - Vector2.one - _centerOffset;
                _lastTouchTime = Time.time;
                _touchDown = true;
            }

            float tarX, tarY;
            
            if (mode == Mode.Horizontal) {
                tarX = _fingerPos.x;
                tarY = _fingerPos.y;
            }
            else {
                tarX = _fingerPos.y;
                tarY = -_fingerPos.x;
            }

            // Each frame covers the fraction Time.deltaTime * blendSpeed of the remaining gap,
            // about 8% at 60 fps with the default 5. It snaps to the target once within 0.02.
            float lerpX = Mathf.Lerp(_animator.GetFloat("PosX"), tarX, Time.deltaTime * blendSpeed);
            float lerpY = Mathf.Lerp(_animator.GetFloat("PosY"), tarY, Time.deltaTime * blendSpeed);

            if (Mathf.Abs(lerpX - tarX) < 0.02) {
                lerpX = tarX;
            }
            if (Mathf.Abs(lerpY - tarY) < 0.02) {
                lerpY = tarY;
            }
            
            _animator.SetFloat("PosX", lerpX);
            _animator.SetFloat("PosY", lerpY);
        }

        public void SetCamera(Camera camera) {
            _camera = camera;
        }

        /// <summary>
        /// Only clears the target; the animator values ease back over later frames.
        /// </summary>
        public void Reset() {
            _fingerPos = Vector2.zero;
        }

        private void SettingCenterPos() {
            if (_camera == null) {
                _centerOffset = Vector2.zero;
                return;
            }

            Vector3 pos = centerPos ? _camera.WorldToViewportPoint(centerPos.position) : _camera.WorldToViewportPoint(transform.position);
            // Converts viewport 0..1 to the same -1..1 range as the finger; a center at viewport x
            // 0.75 gives an offset of 0.5.
            _centerOffset.x = (pos.x * 2) - 1;
            _centerOffset.y = (pos.y * 2) - 1;
            
        }
    }
}
