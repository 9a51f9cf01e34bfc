/*
 * Serves the touch system on a character model in two ways. It finds which tagged body collider
 * lies under the current screen touch. It plays an expression by setting Animator parameters and
 * swapping the face material. Colliders on the object and its children are gathered once in Awake
 * and compared against the part colliders that CharCtrl exposes.
 */
using UnityEngine;


using Game.Core.Common;
using Game.Core.Form;
using Game.Form.Table;
using Game.Core.Model.Character;
using Game.Form.Row;
using Game.Core.Model;

namespace Game.Interaction {
    public class ReactionController : MonoBehaviour {
        private CharCtrl _controller;
        private Animator _animator;
        /// <summary>
        /// Taken once in Awake, so colliders added later are not tested.
        /// </summary>
        private Collider[] _colliders;

        private Vector3 _touchPos;
        private string _hitName;
        private Collider _hitCollider;
        private Camera _camera;

        private ExpressionDesignTable _expressionTable;

        private void Awake() {
            _expressionTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ExpressionDesignTable>();
            _colliders = gameObject.GetComponentsInChildren<Collider>();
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

        }

        private void Update() {

        }

        public void SetCamera(Camera cam) {
            _camera = cam;
        }

        /// <summary>
        /// 碰撞检测
        /// </summary>
        /// <returns>与人物部位碰撞的类型，0：未碰撞；1：head; 2：face; 3:chest; 4:hand; 5:skirt</returns>
        public int CollisionDetect() {
            // Uses the camera set through SetCamera, or else Camera.main; with neither, it reports
            // no hit.
            Camera mainCamera = _camera ? _camera : Camera.main;
            if (mainCamera == null) {
                return 0;
            }

            _hitCollider = null;
            _touchPos = GameInputHelper.GetScreenPosition();

            // Each collider is tested with the same ray, up to 100 units. The first hit in child
            // order wins, not the nearest.
            for (int i = 0; i < _colliders.Length; i++) {
                Ray ray = mainCamera.ScreenPointToRay(_touchPos);
                RaycastHit hit = new RaycastHit();
                if (_colliders[i].Raycast(ray, out hit, 100f)) {
                    _hitCollider = _colliders[i];
                    break;
                }
            }

            if (_hitCollider != null) {
                // Face is compared before head. A hit on a collider that is none of the named
                // parts still returns 0.
                if (_hitCollider == _controller.ColliderFace) {
                    return 2;
                }
                else if (_hitCollider == _controller.ColliderHead) {
                    return 1;
                }
                else if (_hitCollider == _controller.ColliderHandR || _hitCollider == _controller.ColliderHandL) {
                    return 4;
                }
                else if (_hitCollider == _controller.ColliderChest) {
                    return 3;
                }
                else if (_hitCollider == _controller.ColliderSkirt) {
                    return 5;
                }
            }
            return 0;
        }

        /// <summary>
        /// The emote must exist in the expression table, because its row is read without a check.
        /// HomeCharCtrl only passes ids it found there.
        /// </summary>
        public void Reaction(int emote) {
            _animator.SetTrigger("DoChange");
            _animator.SetInteger("Emote", emote);
            string name = _expressionTable.GetDesignData(emote).expression;
            // The material name joins the face part name and the expression name: face part F with
            // expression E gives F_E. The swap is skipped when that material is already on or not
            // available.
            string faceMatName = string.Format("{0}_{1}", _controller.GetPartName(CharPartType.Face), name);
            if (_controller.GetMainMaterialName(CharPartType.Face) == faceMatName
                || !_controller.HasMaterialToAlter(CharPartType.Face, faceMatName)) {
                return;
            }

            _controller.AlterMainMaterial(CharPartType.Face, faceMatName, true);
        }
    }
}
