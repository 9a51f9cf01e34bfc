// Stand-in for NGUI: UILabel, a widget that shows text.
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField] private string _text = "";

    public string text
    {
        get { return _text; }
        set { _text = value; }
    }
}
