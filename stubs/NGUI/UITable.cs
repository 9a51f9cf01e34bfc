// Stand-in for NGUI: UITable, which lines its children up in rows and columns.
using UnityEngine;

public class UITable : MonoBehaviour
{
    /// <summary>Nothing is drawn in the stand-in, so the children keep their places.</summary>
    public void Reposition()
    {
    }
}
