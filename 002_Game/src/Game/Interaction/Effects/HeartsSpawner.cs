/*
 * Spawns heart pickups as children of this object. CreateHeart clones the red or black template,
 * hands it a score and tweens it from the given world point to a random nearby spot, after which
 * HeartMover takes over. ClearHearts removes the active hearts still under this object.
 */
using UnityEngine;
using Game.Core.Extension;

namespace Game.Interaction.Effects
{
    /// <summary>
    /// 爱心道具控制器1.2.3
    /// </summary>
    public class HeartsSpawner : MonoBehaviour
    {
        public GameObject blackHeart;
        public GameObject redHeart;

        void Awake()
        {
        }
        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// 初始化爱心
        /// </summary>
        public void CreateHeart(bool success, Vector3 position, int score)
        {
            // Converts the world position into this object's local space, so the tween endpoints
            // below are local coordinates.
            Vector3 targetPos = this.gameObject.transform.worldToLocalMatrix.MultiplyPoint(position);
            GameObject bh = success? redHeart : blackHeart;
            GameObject go = Instantiate(bh) as GameObject;
            // Both templates are expected to carry HeartMover, since the score is written to it
            // without a null check.
            HeartMover mover = go.GetComponent<HeartMover>();
            mover.score = score;
            go.transform.parent = this.gameObject.transform;
            go.transform.localScale = this.gameObject.transform.localScale;
            go.SetActive(true);
            var tween = go.GetComponent<TweenPosition>();
            if (tween)
            {
                tween.from = targetPos;
                // Integer Random.Range excludes the upper bound, so offsets run from -200 to 199.
                // For example, x = -600 with tx = -150 gives -750, which the clamp below lifts to
                // -660.
                var ty = Random.Range(-200, 200);
                var tx = Random.Range(-200, 200);
                var toPos = new Vector3(targetPos.x + tx, targetPos.y + ty, targetPos.z);
                if (toPos.x < -660f)
                {
                    toPos.x = -660f;
                }
                tween.to = toPos;
                tween.PlayForward();
            }
        }

        /// <summary>
        /// 清除列表爱心
        /// </summary>
        public void ClearHearts()
        {
            // Without the include-inactive flag only active hearts are found; the activeSelf check
            // then skips any whose own flag is off.
            var hearts = this.gameObject.transform.GetComponentsInChildren<HeartMover>();
            foreach (var item in hearts)
            {
                if (item.gameObject.activeSelf)
                {
                    Destroy(item.gameObject);
                }
            }
        }
    }
}
