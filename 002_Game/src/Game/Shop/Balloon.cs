/*
 * Shows one of four coloured balloon variants, flashes its halo after a delay and plays an
 * explosion effect. SetBalloonColor hides every variant, turns on the one for the given colour
 * (yellow for any unlisted value), stores its halo, explode and sub-ball children through
 * SetBallObj, and starts DelayTurnLight. BalloonExplode and OnExplodeFinished toggle those stored
 * children and the Explosion flag, so SetBalloonColor must run before them. Children are found by
 * name and by index, so the prefab layout must match.
 */
using UnityEngine;
using System.Collections;

namespace Game.Shop
{
    public class Balloon : MonoBehaviour
    {
        /// <summary>
        /// The four serialized references are replaced in Awake by looking up children by name.
        /// </summary>
        [SerializeField]
        private GameObject balloon1;
        [SerializeField]
        private GameObject balloon2;
        [SerializeField]
        private GameObject balloon3;
        [SerializeField]
        private GameObject balloon4;

        /// <summary>
        /// While true, BalloonExplode returns at once; OnExplodeFinished and ResetBalloon clear it.
        /// </summary>
        private bool _explosion;
        public bool Explosion { get { return _explosion; } set { _explosion = value; } }
        bool _haloLight;
        public bool HaloLight { get { return _haloLight; } }

        private GameObject _ball;
        private GameObject _halo;
        private GameObject _explode;
        private GameObject _subBall;

        void Awake()
        {
            balloon1 = transform.FindChild("balloon_01").gameObject;
            balloon2 = transform.FindChild("balloon_02").gameObject;
            balloon3 = transform.FindChild("balloon_03").gameObject;
            balloon4 = transform.FindChild("balloon_04").gameObject;
            _explosion = false;
        }

        void Start()
        {
        }

        private void ResetBalloon()
        {
            _haloLight = false;
            _explosion = false;
            balloon1.SetActive(false);
            balloon2.SetActive(false);
            balloon3.SetActive(false);
            balloon4.SetActive(false);
        }

        public void SetBalloonColor(BalloonColor color,float delay)
        {
            ResetBalloon();
            switch (color)
            {
                case BalloonColor.Yellow:
                    balloon1.SetActive(true);
                    SetBallObj(balloon1);
                    break;

                case BalloonColor.Red:
                    balloon2.SetActive(true);
                    SetBallObj(balloon2);
                    break;

                case BalloonColor.Blue:
                    balloon3.SetActive(true);
                    SetBallObj(balloon3);
                    break;

                case BalloonColor.Purple:
                    balloon4.SetActive(true);
                    SetBallObj(balloon4);
                    break;

                default:
                    balloon1.SetActive(true);
                    SetBallObj(balloon1);
                    break;
            }
           StartCoroutine(DelayTurnLight(delay));
        }

        IEnumerator DelayTurnLight(float t)
        {
            // The halo turns on one second after the given delay and off 0.6 seconds later; for
            // example, a delay of 0.5 lights it at 1.5 s and turns it off at 2.1 s.
            yield return new WaitForSeconds(t + 1f);
            TurnLight(true);
            yield return new WaitForSeconds(0.6f);
            TurnLight(false);
        }
        
        public void TurnLight(bool active)
        {
            // Repeated calls with the same value are ignored, so the halo object is only toggled
            // on a real change.
            if (_haloLight == active) return;
            _haloLight = active;
            _halo.SetActive(active);
        }

        public void BalloonExplode()
        {
            if (_explosion) 
                return;

            _explode.SetActive(true);

            // The explode object must have at least three children; all three are turned on.
            GameObject child1 = _explode.transform.GetChild(0).gameObject;
            GameObject child2 = _explode.transform.GetChild(1).gameObject;
            GameObject child3 = _explode.transform.GetChild(2).gameObject;

            child1.SetActive(true);
            child2.SetActive(true);
            child3.SetActive(true);

            _explosion = true;
            _halo.SetActive(false);
            _subBall.SetActive(false);
        }

        public void OnExplodeFinished()
        {
            _explosion = false;

            // Only the first two explode children are turned off here; the whole explode object is
            // then deactivated.
            GameObject child1 = _explode.transform.GetChild(0).gameObject;
            GameObject child2 = _explode.transform.GetChild(1).gameObject;

            child1.SetActive(false);
            child2.SetActive(false);

            _subBall.SetActive(true);
            _explode.SetActive(false);
        }

        private void SetBallObj(GameObject go)
        {
            // The ball is child 1 of the variant, and inside it child 0 is the halo, child 1 the
            // explosion and child 2 the sub-ball.
            _ball = go.transform.GetChild(1).gameObject;
            _halo = _ball.transform.GetChild(0).gameObject;
            _explode = _ball.transform.GetChild(1).gameObject;
            _subBall = _ball.transform.GetChild(2).gameObject;

            _halo.SetActive(false);
            _explode.SetActive(false);
            _subBall.SetActive(true);
        }
    }
}
