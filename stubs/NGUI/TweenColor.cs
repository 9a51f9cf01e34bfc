// Stand-in for NGUI: TweenColor, a tween of the colour of the widget on the same object.
using UnityEngine;

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    private UIWidget _widget;
    private Color _ownColor = Color.white;

    /// <summary>The colour of the UIWidget beside the tween; without one, the tween keeps the value itself.</summary>
    public Color value
    {
        get
        {
            UIWidget widget = Widget;
            return widget != null ? widget.color : _ownColor;
        }
        set
        {
            UIWidget widget = Widget;
            if (widget != null)
            {
                widget.color = value;
            }
            else
            {
                _ownColor = value;
            }
        }
    }

    private UIWidget Widget
    {
        get
        {
            if (_widget == null)
            {
                _widget = GetComponent<UIWidget>();
            }
            return _widget;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Color.Lerp(from, to, factor);
    }
}
