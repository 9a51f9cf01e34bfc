// Stand-in for NGUI: UITextList, a scrolling list of text lines (a chat or console window).
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
    private readonly List<string> _lines = new List<string>();

    public void Add(string text)
    {
        _lines.Add(text);
    }
}
