/*
 * Makes a skirt bone sway. In LateUpdate it eases the yaw back toward rest and adds a swing based
 * on how far the object moved since the last frame. A qualifying drag across its collider plays a
 * timed swing along an AnimationCurve. The drag sets _inCooldown, which pauses the LateUpdate
 * motion while PlayGo drives the rotation and until CoolDown ends. The class has no Update, so
 * drags are read only when another component calls CheckInput.
 */
using UnityEngine;
using System.Collections;

using Game.Core.Common;
using Game.Core.Form;
using Game.Form.Table;
using Game.Form.Row;

namespace Game.Interaction {
    /// <summary>
    /// 裙子飘动控制
    /// </summary>
    public class SkirtController : MonoBehaviour {
        public bool skirtEnable;
        public float touchCoolDown = 2f;

        public float Force = 1f;
        public AnimationCurve _curve = AnimationCurve.Linear(0, 0, 1, 1);
        public float Spring = 0.3f;
        public bool vertical = true;

        /// <summary>
        /// Limits for the drag swing: yaw -15..15 degrees and roll 30..70 degrees.
        /// </summary>
        private float _yMaxRotate = 15f;
        private float _yMinRotate = -15f;
        private float _zMaxRotate = 70f;
        private float _zMinRotate = 30f;
        private float _yTargetRot;
        private float _zTargetRot;

        private float _waitTime = 1f;

        private bool _inCooldown;

        private Vector3 _orgRotate;
        private float _xRotate;
        private float _yRotate;
        private float _zRotate;

        private Vector3 _orgPos;
        private Vector3 _newPos;

        /// <summary>
        /// Leg length of the triangle used to turn movement into a swing angle.
        /// </summary>
        private float _xA = 1f;

        private Camera _camera;

        private void Start() {
            _orgRotate = transform.localRotation.eulerAngles;
            _orgPos = transform.position;
            _newPos = _orgPos;

            _xRotate = _orgRotate.x;
        }

        private void LateUpdate() {
            if (!_inCooldown) {
                float yValue;
                // Doubled sum of the x and y movement of the world position since the last frame.
                float value = (transform.position.x - _newPos.x + (transform.position.y - _newPos.y)) * 2f;

                _yRotate = transform.localRotation.eulerAngles.y;
                _zRotate = transform.localRotation.eulerAngles.z;

                // Euler yaw wraps to 0..360. The offset from rest is taken as a signed angle
                // in -180..180.
                yValue = Mathf.DeltaAngle(_orgRotate.y, transform.localRotation.eulerAngles.y);
                // Pulls yaw back toward rest by a tenth of the offset each frame: rest 0 and
                // current 20 degrees gives 18.
                _yRotate = transform.localRotation.eulerAngles.y - yValue / 10f;
                transform.localRotation = Quaternion.Euler(_xRotate, _yRotate, _zRotate);

                // Law of cosines for an isosceles triangle with legs _xA = 1 and base |value|.
                // The cosine is clamped to -1..1 so Acos stays defined when |value| > 2, that is,
                // when the object moves more than 1 unit in a frame.
                float cos = Mathf.Clamp((2f * _xA * _xA - value * value) / (2f * _xA * _xA), -1f, 1f);
                // Acos gives the apex angle in radians, /π·360 turns it into twice that in
                // degrees, and Spring·5 scales it. Example: value 0.2 gives cos 0.98, about 0.2003
                // rad, 22.95, and with Spring 0.3 a swing of about -34.4 degrees. Value 0 gives no
                // swing.
                yValue = -(Mathf.Acos(cos) / Mathf.PI * 360) * Spring * 5f;
                // Flips the sign so movement the other way swings the other way.
                if (value < 0) {
                    yValue *= -1;
                }

                _yRotate = transform.localRotation.eulerAngles.y + yValue;
                transform.localRotation = Quaternion.Euler(_xRotate, _yRotate, _zRotate);

                _newPos = transform.position;
            }
        }

        public void CheckInput() {
            if (!_inCooldown && skirtEnable && Input.touchCount > 0) {
                if (Input.GetTouch(0).phase == TouchPhase.Moved && CollisionDetect()) {
                    Vector2 deltaPos = Input.GetTouch(0).deltaPosition;
                    // In vertical mode the drag is turned a quarter turn: (x, y) becomes (y, -x).
                    if (vertical) {
                        float x = deltaPos.x;
                        deltaPos.x = deltaPos.y;
                        deltaPos.y = -x;
                    }
                    // Drags of 5 pixels or less in one frame are ignored.
                    if (deltaPos.magnitude > 5) {

                        // Example: a drag of (0.5, 6) gives a yaw target of 5 and a roll target of
                        // Lerp(30, 70, 0.6) = 54 degrees.
                        _yTargetRot = Mathf.Clamp(deltaPos.x * 10f, _yMinRotate, _yMaxRotate);
                        _zTargetRot = Mathf.Lerp(_zMinRotate, _zMaxRotate, Mathf.Clamp(Mathf.Abs(deltaPos.y) / 10f, 0f, 1f));
                        _inCooldown = true;
                        StartCoroutine(PlayGo());
                        StartCoroutine(CoolDown());

                    }
                }


            }
        }

        public void SetCurve(AnimationCurve curve) {
            _curve = curve;
        }

        public void SetCamera(Camera camera) {
            _camera = camera;
        }

        private bool CollisionDetect() {
            Camera mainCamera = _camera ? _camera : Camera.main;
            if (gameObject.collider == null || mainCamera == null) {
                return false;
            }

            Vector3 touchPos = GameInputHelper.GetScreenPosition();
            Ray ray = mainCamera.ScreenPointToRay(touchPos);
            RaycastHit hit;
            return gameObject.collider.Raycast(ray, out hit, 100f);
        }

        /// <summary>
        /// With the default _waitTime this runs 30 steps of 1/30 s each, evaluating the curve from
        /// 1/30 up to 1. Each step sets the rotation from the rest pose rather than adding to it.
        /// The sign of Force flips the yaw, while roll uses its magnitude.
        /// </summary>
        private IEnumerator PlayGo() {
            for (int i = 0; i < _waitTime * 30f; i++) {
                float ZForce = Mathf.Abs(Force);
                _xRotate = _orgRotate.x;
                _yRotate = _orgRotate.y + _curve.Evaluate((i + 1) / (_waitTime * 30)) * _yTargetRot * Force;
                _zRotate = _orgRotate.z + _curve.Evaluate((i + 1) / (_waitTime * 30)) * _zTargetRot * ZForce;
                transform.localRotation = Quaternion.Euler(_xRotate, _yRotate, _zRotate);
                yield return new WaitForSeconds((_waitTime / 30));
            }
        }

        /// <summary>
        /// Resets the last position so movement during the cooldown is not read as one jump when
        /// LateUpdate resumes.
        /// </summary>
        private IEnumerator CoolDown() {
            yield return new WaitForSeconds(touchCoolDown);
            _inCooldown = false;
            _newPos = transform.position;
        }
    }
}
