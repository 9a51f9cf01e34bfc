// Stand-in for NGUI: UIButton, a clickable widget with a sprite for each state.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] private bool _isEnabled = true;

    /// <summary>A disabled button ignores clicks and shows its disabled state.</summary>
    public bool isEnabled
    {
        get { return _isEnabled; }
        set
        {
            if (_isEnabled == value)
            {
                return;
            }
            _isEnabled = value;
            SetState(value ? State.Normal : State.Disabled, true);
        }
    }

    /// <summary>Also shows the state's sprite, when one is named.</summary>
    public override void SetState(State state, bool instant)
    {
        base.SetState(state, instant);
        string sprite = state == State.Hover ? hoverSprite
            : state == State.Pressed ? pressedSprite
            : state == State.Disabled ? disabledSprite
            : normalSprite;
        UISprite target = GetComponent<UISprite>();
        if (target != null && !string.IsNullOrEmpty(sprite))
        {
            target.spriteName = sprite;
        }
    }

    private void OnClick()
    {
        if (_isEnabled && enabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}
