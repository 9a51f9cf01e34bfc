// Stand-in for NGUI: UIInput, a text field.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    /// <summary>The field that has the keyboard focus.</summary>
    internal static UIInput selection;

    [SerializeField] private string _value = "";

    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    /// <summary>The text; a change runs onChange.</summary>
    public string value
    {
        get { return _value; }
        set
        {
            if (_value == value)
            {
                return;
            }
            _value = value;
            EventDelegate.Execute(onChange);
        }
    }

    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (value)
            {
                selection = this;
            }
            else if (selection == this)
            {
                selection = null;
            }
        }
    }

    /// <summary>Hands the text on, as the Enter key does.</summary>
    public void Submit()
    {
        EventDelegate.Execute(onSubmit);
    }
}
