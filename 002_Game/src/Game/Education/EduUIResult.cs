/*
 * Plays every tweener in this object's hierarchy forward when enabled and rewinds them when
 * disabled, sped up by PlaySpeed. Init walks the hierarchy once and records each tweener's
 * original duration, so every speed change starts from those values.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Game.Education
{
    public class EduUIResult : MonoBehaviour
    {
        public float PlaySpeed
        { private get; set; }

        private Dictionary<UITweener, float> _twDurations;
        private bool _initDone;

        private void OnEnable()
        {
            if (_initDone == false)
            {
                Init();
            }
            PlayForward();
        }

        private void OnDisable()
        {
            if (_initDone == false)
            {
                Init();
            }
            Reset();
        }
        
        /// <summary>
        /// Depth-first walk that meets each component once, so Add never sees a duplicate key.
        /// </summary>
        private void GetTweeners(Transform tf)
        {
            UITweener[] tw = tf.GetComponents<UITweener>();
            for (int i = 0; i < tw.Length; ++i)
            { _twDurations.Add(tw[i], tw[i].duration); }

            for (int i = 0; i < tf.childCount; ++i)
            { GetTweeners(tf.GetChild(i)); }
        }

        private void Init()
        {
            if (_initDone)
            {
                return;
            }
            _initDone = true;
            _twDurations = new Dictionary<UITweener, float>();
            GetTweeners(transform);
            Reset();
        }

        private void PlayForward()
        {
            if (_initDone == false) 
            {
                Init();
            }
            List<UITweener> keys = new List<UITweener>(_twDurations.Keys);
            foreach (UITweener key in keys)
            {
                // The recorded duration is restored before dividing, so repeated plays don't
                // compound. For example, 2s at PlaySpeed 4 gives 0.5s, while PlaySpeed 0 or 0.5
                // leaves it at 2s.
                key.duration = _twDurations[key];
                key.duration /= Mathf.Max(PlaySpeed, 1f);
                key.enabled = true;
                key.PlayForward();
            }
        }

        private void Reset()
        {
            List<UITweener> keys = new List<UITweener>(_twDurations.Keys);
            foreach (UITweener key in keys)
            {
                key.enabled = false;
                key.ResetToBeginning();
            }
        }
    }
}
