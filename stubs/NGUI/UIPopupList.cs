// Stand-in for NGUI: UIPopupList, a drop-down list of strings.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();

    [SerializeField] private string _value;

    /// <summary>The chosen item.</summary>
    public string value
    {
        get { return _value; }
        set { _value = value; }
    }
}
