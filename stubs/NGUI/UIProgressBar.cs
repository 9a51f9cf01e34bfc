// Stand-in for NGUI: UIProgressBar, a bar filled from 0 to 1.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    [SerializeField] private float _value = 1f;
    [SerializeField] private float _alpha = 1f;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    /// <summary>The fill, kept between 0 and 1; a change runs onChange.</summary>
    public float value
    {
        get { return _value; }
        set
        {
            float clamped = Mathf.Clamp01(value);
            if (_value == clamped)
            {
                return;
            }
            _value = clamped;
            EventDelegate.Execute(onChange);
        }
    }

    public float alpha
    {
        get { return _alpha; }
        set { _alpha = value; }
    }
}
