// Stand-in for NGUI: UIButtonColor, which colours the widget on its object by the button's state.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    public Color hover = new Color(0.88f, 0.78f, 0.6f, 1f);
    public Color pressed = new Color(0.72f, 0.64f, 0.48f, 1f);
    public Color disabledColor = Color.grey;

    private bool _colorsKnown;
    private Color _defaultColor;
    private Color _startingColor;

    /// <summary>The normal colour; at first the widget's own.</summary>
    public Color defaultColor
    {
        get
        {
            LearnColors();
            return _defaultColor;
        }
        set
        {
            LearnColors();
            _defaultColor = value;
        }
    }

    private void LearnColors()
    {
        if (!_colorsKnown)
        {
            _colorsKnown = true;
            UIWidget widget = GetComponent<UIWidget>();
            _defaultColor = widget != null ? widget.color : Color.white;
            _startingColor = _defaultColor;
        }
    }

    /// <summary>Back to the normal colour the widget had at first.</summary>
    public void ResetDefaultColor()
    {
        defaultColor = _startingColor;
    }

    /// <summary>Takes the state and gives the widget that state's colour (at once: nothing is animated).</summary>
    public virtual void SetState(State state, bool instant)
    {
        LearnColors();
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.color = state == State.Hover ? hover
                : state == State.Pressed ? pressed
                : state == State.Disabled ? disabledColor
                : _defaultColor;
        }
    }
}
