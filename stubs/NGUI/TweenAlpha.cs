// Stand-in for NGUI: TweenAlpha, a tween of the alpha of the widget or panel on the same object.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    private UIRect _rect;
    private float _ownAlpha = 1f;

    /// <summary>The alpha of the UIRect beside the tween; without one, the tween keeps the value itself.</summary>
    public float value
    {
        get
        {
            UIRect rect = Rect;
            return rect != null ? rect.alpha : _ownAlpha;
        }
        set
        {
            UIRect rect = Rect;
            if (rect != null)
            {
                rect.alpha = value;
            }
            else
            {
                _ownAlpha = value;
            }
        }
    }

    private UIRect Rect
    {
        get
        {
            if (_rect == null)
            {
                _rect = GetComponent<UIRect>();
            }
            return _rect;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }
}
