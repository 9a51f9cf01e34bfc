// Stand-in for NGUI: UIPlayTween, which plays the tweens of one group on a target and reports when they are done.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
    public GameObject tweenTarget;
    public int tweenGroup;
    public Trigger trigger = Trigger.OnClick;
    public Direction playDirection = Direction.Forward;
    public bool resetOnPlay;
    public bool resetIfDisabled;
    public bool includeChildren;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private readonly List<UITweener> _playing = new List<UITweener>();

    private void OnEnable()
    {
        // With an activation trigger the tweens play whenever the object is activated.
        if (trigger == Trigger.OnActivate || trigger == Trigger.OnActivateTrue)
        {
            Play(true);
        }
    }

    private void OnClick()
    {
        if (trigger == Trigger.OnClick && enabled)
        {
            Play(true);
        }
    }

    /// <summary>
    /// Plays the active tweens of the group on the target (and its children when includeChildren); onFinished runs
    /// once all of them are done, at once if there is none.
    /// </summary>
    public void Play(bool forward)
    {
        GameObject target = tweenTarget != null ? tweenTarget : gameObject;
        _playing.Clear();
        if (target.activeInHierarchy)
        {
            UITweener[] tweens = includeChildren
                ? target.GetComponentsInChildren<UITweener>(true)
                : target.GetComponents<UITweener>();
            foreach (UITweener tween in tweens)
            {
                if (tween.tweenGroup != tweenGroup || !tween.gameObject.activeInHierarchy)
                {
                    continue;
                }
                bool wasIdle = !tween.enabled;
                if (playDirection == Direction.Toggle)
                {
                    tween.Play(!tween.playsForward);
                }
                else
                {
                    tween.Play(playDirection == Direction.Reverse ? !forward : forward);
                }
                if (resetOnPlay || (resetIfDisabled && wasIdle))
                {
                    tween.ResetToBeginning();
                }
                _playing.Add(tween);
                EventDelegate.Add(tween.onFinished, OnTweenFinished, true);
            }
        }
        if (_playing.Count == 0)
        {
            EventDelegate.Execute(onFinished);
        }
    }

    private void OnTweenFinished()
    {
        // Tweens of an earlier Play that is no longer followed are ignored.
        if (_playing.Remove(UITweener.current) && _playing.Count == 0)
        {
            EventDelegate.Execute(onFinished);
        }
    }
}
