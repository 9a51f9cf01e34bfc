// Stand-in for the Unity engine (UnityEngine): animation (Animation, AnimationState, AnimationClip, AnimationCurve, Keyframe, Animator and its controllers); kept values, nothing plays.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }

    /// <summary>A clip's playing state; the clips have no frames here, so its length is zero.</summary>
    public class AnimationState
    {
        public float length
        {
            get { return 0f; }
        }

        public float speed { get; set; } = 1f;

        public float time { get; set; }
    }

    /// <summary>The legacy animation player. Its clips have no frames here, so a clip ends as soon as it starts.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        /// <summary>
        /// Always false here, unlike Unity, where it is true while any clip is playing.
        /// </summary>
        public bool isPlaying
        {
            get { return false; }
        }

        /// <summary>The state of that name (made on first use, since no clips are loaded here).</summary>
        public AnimationState this[string name]
        {
            get
            {
                if (!_states.TryGetValue(name, out AnimationState state))
                {
                    state = new AnimationState();
                    _states[name] = state;
                }
                return state;
            }
        }

        /// <summary>There is no default clip to play.</summary>
        public bool Play()
        {
            return false;
        }

        /// <summary>
        /// Returns true for any name and makes its state. Unity returns false when no clip has that
        /// name.
        /// </summary>
        public bool Play(string animation)
        {
            this[animation].time = 0f;
            return true;
        }

        public void Stop()
        {
        }

        public bool IsPlaying(string name)
        {
            return false;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(_states.Values).GetEnumerator();
        }
    }

    [Serializable]
    public struct Keyframe
    {
        [SerializeField] internal float time;
        [SerializeField] internal float value;
        [SerializeField] internal float inTangent;
        [SerializeField] internal float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        internal Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>A curve through its keys, evaluated as a cubic Hermite spline between neighbouring keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            Keyframe last = keys[keys.Length - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            int i = 0;
            while (i < keys.Length - 2 && time > keys[i + 1].time)
            {
                i++;
            }
            Keyframe a = keys[i];
            Keyframe b = keys[i + 1];
            float span = b.time - a.time;
            if (span <= 0f)
            {
                return b.value;
            }
            float t = (time - a.time) / span;
            float t2 = t * t;
            float t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * span * a.outTangent
                + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * span * b.inTangent;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] animationClips = new AnimationClip[0];
    }

    public class AnimationClipPair
    {
        public AnimationClip originalClip;
        internal AnimationClip overrideClip;
    }

    /// <summary>Wraps a controller and swaps its clips by the original clip's name.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private RuntimeAnimatorController _controller;
        private AnimationClipPair[] _clips = new AnimationClipPair[0];

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _controller; }
            set
            {
                _controller = value;
                List<AnimationClipPair> pairs = new List<AnimationClipPair>();
                if (value != null)
                {
                    foreach (AnimationClip original in value.animationClips)
                    {
                        pairs.Add(new AnimationClipPair { originalClip = original, overrideClip = original });
                    }
                }
                _clips = pairs.ToArray();
                animationClips = Array.ConvertAll(_clips, p => p.overrideClip);
            }
        }

        public AnimationClipPair[] clips
        {
            get { return _clips; }
        }

        public AnimationClip this[string name]
        {
            get
            {
                AnimationClipPair pair = Array.Find(_clips, p => p.originalClip != null && p.originalClip.name == name);
                return pair?.overrideClip;
            }
            set
            {
                AnimationClipPair pair = Array.Find(_clips, p => p.originalClip != null && p.originalClip.name == name);
                if (pair != null)
                {
                    pair.overrideClip = value;
                    animationClips = Array.ConvertAll(_clips, p => p.overrideClip);
                }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string StateName;

        public float normalizedTime { get; internal set; }

        public bool IsName(string name)
        {
            return StateName != null && (StateName == name || StateName.EndsWith("." + name));
        }
    }

    public struct AnimationInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    /// <summary>The Mecanim player: keeps its parameters and the state last asked for; no clip advances.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private string _state;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public bool applyRootMotion { get; set; }

        public float speed { get; set; } = 1f;

        public void Play(string stateName)
        {
            _state = stateName;
        }

        /// <summary>
        /// The transition duration is ignored and the state is taken at once. Unity blends over
        /// that time.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration)
        {
            _state = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { StateName = _state };
        }

        /// <summary>
        /// Always empty here. Unity lists the clips playing on the layer.
        /// </summary>
        public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex)
        {
            return new AnimationInfo[0];
        }

        public void SetBool(string name, bool value)
        {
            _parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            return _parameters.TryGetValue(name, out object value) && value is bool b && b;
        }

        public void SetFloat(string name, float value)
        {
            _parameters[name] = value;
        }

        public float GetFloat(string name)
        {
            return _parameters.TryGetValue(name, out object value) && value is float f ? f : 0f;
        }

        public void SetInteger(string name, int value)
        {
            _parameters[name] = value;
        }

        public void SetTrigger(string name)
        {
            _parameters[name] = true;
        }
    }
}
