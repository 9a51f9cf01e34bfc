// Stand-in for NGUI: UIGrid, which lines its children up in cells.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Sorting
    {
        None,
    }

    public Sorting sorting = Sorting.None;
    public bool animateSmoothly;

    /// <summary>The active children, in order.</summary>
    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        Transform t = transform;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                list.Add(child);
            }
        }
        return list;
    }

    /// <summary>Nothing is drawn in the stand-in, so the children keep their places.</summary>
    public void Reposition()
    {
    }
}
