/*
 * Restarts the current layer-0 animation from its beginning once it has played through: when
 * normalized time reaches 1 and the state name matches its first clip, a zero-length CrossFade
 * jumps back to that clip.
 */
using UnityEngine;

namespace Game.Core.Common
{
    public class ClipAutoReplay : MonoBehaviour
    {
        private Animator _anim;

        private void Awake()
        {
            _anim = this.GetComponent<Animator>();
        }

        // Update is called once per frame
        private void Update()
        {
            if (_anim != null)
            {
                var state = _anim.GetCurrentAnimatorStateInfo(0);

                if (state.normalizedTime >= 1f)
                {
                    var clip = _anim.GetCurrentAnimationClipState(0)[0];
                    if (state.IsName(clip.clip.name))
                    {
                        _anim.CrossFade(clip.clip.name, 0f);
                    }
                }
            }
        }
    }   
}
