// Stand-in for NGUI: UITweener, the base of the tweens that move a value from `from` to `to` as frames pass.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    /// <summary>The tween whose onFinished callbacks are running.</summary>
    public static UITweener current;

    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public int tweenGroup;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float _factor;
    private float _direction = 1f;
    private bool _started;
    private float _startTime;

    /// <summary>How far the tween is, from 0 (from) to 1 (to).</summary>
    public float tweenFactor
    {
        get { return _factor; }
        set { _factor = Mathf.Clamp01(value); }
    }

    internal bool playsForward
    {
        get { return _direction > 0f; }
    }

    /// <summary>Sets the value for the factor (0 = from, 1 = to).</summary>
    protected abstract void OnUpdate(float factor, bool isFinished);

    private void Update()
    {
        float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!_started)
        {
            _started = true;
            _startTime = time + delay;
        }
        if (time < _startTime)
        {
            return;
        }

        // A zero duration reaches the end in one frame.
        _factor += _direction * (duration > 0f ? delta / duration : 1f);
        if (style == Style.Loop && (_factor > 1f || _factor < 0f))
        {
            _factor = Mathf.Repeat(_factor, 1f);
        }
        else if (style == Style.PingPong && (_factor > 1f || _factor < 0f))
        {
            _factor = _factor > 1f ? 2f - _factor : -_factor;
            _direction = -_direction;
        }

        if (style == Style.Once && (_direction > 0f ? _factor >= 1f : _factor <= 0f))
        {
            _factor = Mathf.Clamp01(_factor);
            OnUpdate(_factor, true);
            enabled = false;
            UITweener previous = current;
            current = this;
            EventDelegate.Execute(onFinished);
            current = previous;
        }
        else
        {
            _factor = Mathf.Clamp01(_factor);
            OnUpdate(_factor, false);
        }
    }

    /// <summary>Runs the tween from where it is, towards `to` (forward) or `from`.</summary>
    public void Play(bool forward)
    {
        _direction = forward ? 1f : -1f;
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    /// <summary>Puts the tween back at the start of its direction; the delay applies again.</summary>
    public void ResetToBeginning()
    {
        _started = false;
        _factor = _direction > 0f ? 0f : 1f;
        OnUpdate(_factor, false);
    }

    public void SetOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Set(onFinished, del);
    }
}
