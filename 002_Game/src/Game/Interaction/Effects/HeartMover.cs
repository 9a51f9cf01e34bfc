/*
 * Animates one heart pickup spawned by HeartsSpawner. A TweenPosition first scatters it, and when
 * that tween finishes the heart starts gliding toward barPosition each frame while a random 1.5 to
 * 2.5 timer runs. If the heart gets within 0.1 of the bar first, its score is added to the
 * player's interaction score and it is destroyed. If the timer fires first, it is destroyed with
 * no score.
 */
using UnityEngine;
using Game.Core.Common;
using Game.Core.Extension;
using Game.Play;

namespace Game.Interaction.Effects
{
    /// <summary>
    /// 爱心道具1.2.3
    /// </summary>
    public class HeartMover : MonoBehaviour
    {
        public bool flyAway = false;
        //好感数
        public int score;
        public Transform barPosition;
        public float speed = 5.0f;
        //爱心生成的最终位置
        private Vector3 _targetPos;
        //爱心的移动动画
        private TweenPosition _tween;
        //爱心的移动完成
        private bool _tweenOver = false;

        void Awake()
        {
            // A TweenPosition must sit on the same object, because its finish event is the only
            // thing that unlocks the glide in Update.
            _tween = this.gameObject.GetComponent<TweenPosition>();
            EventDelegate.Add(_tween.onFinished, TweenOnFinished);
            gameObject.GetAddComponent<UIEventListener>().onDragOver = HeartOnClick;
            gameObject.GetAddComponent<UIEventListener>().onClick = HeartOnClick;
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (_tweenOver)
            {
                var pos = gameObject.transform.position;
                if (!this.flyAway)
                {
                    // Each frame the heart covers deltaTime*speed of the remaining gap, so it
                    // slows as it nears the bar. At 60 fps and speed 5 that is about 8.3% per
                    // frame, and a 10-unit gap falls under 0.1 after roughly 53 frames.
                    var newpos = Vector3.Lerp(pos, barPosition.position, Time.deltaTime * speed);
                    gameObject.transform.position = newpos;

                    if (Vector3.Magnitude(newpos - barPosition.position) < 0.1f)
                    {
                        SingletonBase<Player>.Instance.PlayerInteraction.CurScore += score;
                        Destroy(this.gameObject);
                    }
                }
            }
        }

        #region 爱心的移动回调
        private void TweenOnFinished()
        {
            _tweenOver = true;
            var delayTime = Random.Range(1.5f, 2.5f);
            this.InvokeRepeating("DestroySelf", delayTime, 1.0f);
        }
        #endregion

        #region 自动销毁计时器
        private void DestroySelf()
        {
            this.CancelInvoke("DestroySelf");
            Destroy(this.gameObject);
        }
        #endregion

        #region 点击或拖动爱心
        private void HeartOnClick(GameObject go)
        {
            // Ignored until the tween ends. After that, a click or drag-over clears flyAway so
            // Update can continue the glide.
            if (_tweenOver)
            {
                this.flyAway = false;
            }
        }
        #endregion
    }

}
