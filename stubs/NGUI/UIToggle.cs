// Stand-in for NGUI: UIToggle, an on/off button; in a group (group != 0) at most one member is on.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    private static readonly List<UIToggle> _all = new List<UIToggle>();

    /// <summary>The toggle whose onChange callbacks are running.</summary>
    public static UIToggle current;

    public int group;
    public bool startsActive;

    /// <summary>Whether a member of a group may be switched off by itself, leaving none on.</summary>
    public bool optionCanBeNone;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    private bool _value;
    private bool _valueSet;

    public bool value
    {
        get { return _value; }
        set { Set(value); }
    }

    private void Awake()
    {
        _all.Add(this);
        if (!_valueSet)
        {
            Set(startsActive);
        }
    }

    private void OnDestroy()
    {
        _all.Remove(this);
    }

    private void OnClick()
    {
        if (enabled)
        {
            Set(!_value);
        }
    }

    /// <summary>Switching a group member on switches the others off; each change runs that toggle's onChange.</summary>
    public void Set(bool state)
    {
        _valueSet = true;
        if (state == _value || (!state && group != 0 && !optionCanBeNone))
        {
            return;
        }
        if (state && group != 0)
        {
            foreach (UIToggle other in _all.ToArray())
            {
                if (other != null && other != this && other.group == group && other._value)
                {
                    other._value = false;
                    other.Notify();
                }
            }
        }
        _value = state;
        Notify();
    }

    private void Notify()
    {
        UIToggle previous = current;
        current = this;
        EventDelegate.Execute(onChange);
        current = previous;
    }
}
