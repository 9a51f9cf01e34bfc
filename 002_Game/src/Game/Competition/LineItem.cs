/*
 * Animates a line made of four bone objects. Perform resets the bones, then positions, rotates and
 * scales this object for the chosen LineType, mirroring the pose when the parent is rotated about
 * Y, and then runs DoPerform as a coroutine. DoPerform moves bone2, bone3 and bone4 in turn by the
 * distances in _movementInfo, one phase per array element. The _isPerforming flag is set for the
 * length of a run and blocks both the setup and a new run until it clears.
 */
using UnityEngine;
using System.Collections;

namespace Game.Competition
{
    public class LineItem : MonoBehaviour
    {
        [SerializeField]
        private GameObject _bone1 = null;

        [SerializeField]
        private GameObject _bone2 = null;

        [SerializeField]
        private GameObject _bone3 = null;

        [SerializeField]
        private GameObject _bone4 = null;

        private bool _isPerforming = false;
        /// <summary>
        /// Phase distances for each type: Type1 runs all three phases, Type2 only the bone2 phase,
        /// and Type3 and Type4 the bone2 and bone3 phases.
        /// </summary>
        private readonly float[] _movementType1 = new float[3] { 0.09f, 1.2f, 0.2f };
        private readonly float[] _movementType2 = new float[1] { 0.5f };
        private readonly float[] _movementType3 = new float[2] { 0.96f, 1f };

        private readonly Vector3 _initLocalPosType1 = new Vector3(-30, 80, 0f);
        private readonly Vector3 _initLocalPosType2 = new Vector3(-30, -60, 0f);
        private readonly Vector3 _initLocalPosType3 = new Vector3(-65, 115, 0f);
        private readonly Vector3 _initLocalPosType4 = new Vector3(-65, -115, 0f);
        /// <summary>
        /// Added to the position when the parent is rotated on Y and subtracted otherwise, so the
        /// final z is +100 or -100.
        /// </summary>
        private readonly Vector3 _initPosOffset = new Vector3(0f, 0f, 100f);
        
        private readonly Vector3 _initLocalScaleType1 = new Vector3(100f, -100f, 100f);
        private readonly Vector3 _initLocalScaleType2 = new Vector3(100f, 100f, 100f);

        /// <summary>
        /// Empty until a type is set, and with an empty array DoPerform runs no phase.
        /// </summary>
        private float[] _movementInfo = new float[0];

        void Awake()
        {

        }
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        void OnEnable()
        {
        }

        void OnDestroy()
        {
        }


        public bool IsPerforming
        {
            get { return _isPerforming; }
        }

        /// <summary>
        /// Reset runs even while a run is in progress; only the transform setup and the new
        /// coroutine are skipped then.
        /// </summary>
        public void Perform(LineType type, bool showAction, float actionSpeed)
        {
            Reset();
            SetInitTranformInfo(type);
            StartCoroutine(DoPerform(showAction, actionSpeed));
        }

        /// <summary>
        /// Example: Type4 on a parent rotated about Y starts from (-65, -115, 0). Adding the offset
        /// gives z 100, scale y is flipped twice back to 100, and the angles end at (0, 180, 90).
        /// On an unrotated parent it gets z -100, scale y -100 and angles (0, 0, 90).
        /// </summary>
        private void SetInitTranformInfo(LineType type)
        {
            if (_isPerforming)
            {
                return;
            }
            bool isRotatedOnY = IsParentRotatedOnY();
            Vector3 localPos = Vector3.zero;

            float localEulerAngleX = 0f;
            float localEulerAngleY = 0f;
            float localEulerAngleZ = 0f;

            Vector3 localScale = Vector3.zero;
            if (type == LineType.Type1 || type == LineType.Type2)
            {
                localScale = _initLocalScaleType1;
                float scaleX = localScale.x;
                float scaleY = localScale.y;
                float scaleZ = localScale.z;
                if (type == LineType.Type1)
                {
                    _movementInfo = _movementType1;
                    localPos = _initLocalPosType1;
                }
                else
                {
                    _movementInfo = _movementType2;
                    localPos = _initLocalPosType2;
                }

                if (isRotatedOnY)
                {
                    localPos += _initPosOffset;
                    localEulerAngleY = 180;
                    // Type1 and Type2 mirror a rotated pose by negating scale x, starting from
                    // (100, -100, 100).
                    scaleX = -scaleX;
                }
                else
                {
                    localPos -= _initPosOffset;
                }
                localScale = new Vector3(scaleX, scaleY, scaleZ);
            }
            else
            {
                localScale = _initLocalScaleType2;
                float scaleX = localScale.x;
                float scaleY = localScale.y;
                float scaleZ = localScale.z;


                _movementInfo = _movementType3;

                if (type == LineType.Type3)
                {
                    localPos = _initLocalPosType3;
                    localEulerAngleZ = -90f;
                }
                else
                {
                    localPos = _initLocalPosType4;
                    scaleY = -scaleY;
                    localEulerAngleZ = 90f;
                }

                if (isRotatedOnY)
                {
                    localPos += _initPosOffset;
                    localEulerAngleY = 180;
                    // Type3 and Type4 mirror by negating scale y instead, which undoes Type4's own
                    // flip.
                    scaleY = -scaleY;
                }
                else
                {
                    localPos -= _initPosOffset;
                }
                localScale = new Vector3(scaleX, scaleY, scaleZ);
            }

            transform.localPosition = localPos;
            transform.localEulerAngles = new Vector3(localEulerAngleX, localEulerAngleY, localEulerAngleZ);
            transform.localScale = localScale;
        }

        private IEnumerator DoPerform(bool showAction, float actionSpeed)
        {
            if (_isPerforming)
            {
                yield break;
            }

            _isPerforming = true;
            // After Reset, bone2 starts at x 0.1, so Type1 moves it to 0.19 and Type2 to 0.6. Each
            // frame adds deltaTime times actionSpeed. With showAction false the loop is skipped
            // and the bone jumps straight to the end; with showAction true, actionSpeed must be
            // positive or from never reaches to.
            if (_movementInfo.Length >= 1)
            {
                float from = _bone2.transform.localPosition.x;
                float to = from + _movementInfo[0];
                while (showAction && from < to)
                {
                    _bone2.transform.localPosition = new Vector3(from, 0, 0);
                    from+=(Time.deltaTime * actionSpeed);
                    yield return null;
                }
                // Writing the end value snaps away any overshoot left by the last frame's step.
                _bone2.transform.localPosition = new Vector3(to, 0, 0);
            }

            // bone3 starts at z 0.2 and ends at 1.4 for Type1, or 1.2 for Type3 and Type4; bone2
            // is turned to z 180 before bone3 moves.
            if (_movementInfo.Length >= 2)
            {
                float from = _bone3.transform.localPosition.z;
                float to = from + _movementInfo[1];
                _bone2.transform.localEulerAngles = new Vector3(0f, 0f, 180f);

                while (showAction && from < to)
                {
                    _bone3.transform.localPosition = new Vector3(0, 0, from);
                    from+=(Time.deltaTime * actionSpeed);
                    yield return null;
                }
                _bone3.transform.localPosition = new Vector3(0, 0, to);
            }

            // This phase moves bone4 toward negative x, from -0.2 to -0.4 for Type1, after bone3's
            // rotation has been cleared.
            if (_movementInfo.Length >= 3)
            {
                float from = _bone4.transform.localPosition.x;
                float to = from - _movementInfo[2];
                _bone3.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                while (showAction && from > to)
                {
                    _bone4.transform.localPosition = new Vector3(from, 0, 0);
                    from-=(Time.deltaTime * actionSpeed);
                    yield return null;
                }
                _bone4.transform.localPosition = new Vector3(to, 0, 0);
            }

            _isPerforming = false;
        }

        private bool IsParentRotatedOnY()
        {
            bool result = false;
            Transform parentTransform = transform.parent;
            if (parentTransform != null)
            {
                // Compares the quaternion's y component, not an Euler angle. A 180 degree turn
                // about Y gives 1, and a rotation only about X or Z gives 0. An object with no
                // parent counts as not rotated.
                result = parentTransform.localRotation.y != 0 ? true : false;
            }

            return result;
        }
        
        private void Reset()
        {
            // Sets the starting pose that DoPerform's phases measure from, so each distance is not
            // added on top of a previous run's end positions.
            _bone1.transform.localPosition = new Vector3(0, 0, 0);
            _bone1.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);

            _bone2.transform.localPosition = new Vector3(0.1f, 0, 0);
            _bone2.transform.localEulerAngles = new Vector3(0f, 0f, 90f);

            _bone3.transform.localPosition = new Vector3(0f, 0, 0.2f);
            _bone3.transform.localEulerAngles = new Vector3(90f, 0f, 0f);

            _bone4.transform.localPosition = new Vector3(-0.2f, 0, 0);
            _bone4.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        }
    }
}
