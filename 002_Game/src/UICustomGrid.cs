using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out a pool of UICustomScrollViewItem rows in one line and reuses them for a longer list:
/// a row scrolled more than half the pool's length away from the view's centre moves to the other
/// end and shows the entry that onDragChangeItem binds to its new index.
/// </summary>
public class UICustomGrid : MonoBehaviour
{
  /// <summary>
  /// Binds entry index to the row; false when the list has no such entry, and the row then stays.
  /// </summary>
  public delegate bool OnDragItemChangeIndex(int index, UICustomScrollViewItem item);

  public enum Arrangement
  {
    Horizontal,
    Vertical,
  }

  public Arrangement arrangement = Arrangement.Vertical;
  public float cellWidth = 200f;
  public float cellHeight = 200f;
  public bool hideInactive;
  public OnDragItemChangeIndex onDragChangeItem;

  private void Start()
  {
    Reposition();
  }

  /// <summary>
  /// The rows in child order; inactive ones are left out only with hideInactive.
  /// </summary>
  public List<UICustomScrollViewItem> GetChildList()
  {
    List<UICustomScrollViewItem> list = new List<UICustomScrollViewItem>();
    Transform t = transform;
    for (int i = 0; i < t.childCount; i++)
    {
      Transform child = t.GetChild(i);
      if (hideInactive && !child.gameObject.activeSelf)
        continue;
      UICustomScrollViewItem item = child.GetComponent<UICustomScrollViewItem>();
      if (item != null)
        list.Add(item);
    }
    return list;
  }

  /// <summary>
  /// Puts row i of GetChildList in cell i and gives it index i.
  /// </summary>
  public void Reposition()
  {
    List<UICustomScrollViewItem> list = GetChildList();
    for (int i = 0; i < list.Count; i++)
    {
      list[i].Index = i;
      list[i].transform.localPosition = CellPosition(i);
    }
  }

  /// <summary>
  /// Called by the scroll view after its content moved; viewCenter is the centre of the view in
  /// world space.
  /// </summary>
  public void WrapContent(Vector3 viewCenter)
  {
    List<UICustomScrollViewItem> list = GetChildList();
    if (list.Count == 0 || onDragChangeItem == null)
      return;

    Vector3 center = transform.InverseTransformPoint(viewCenter);
    bool vertical = arrangement == Arrangement.Vertical;
    float cell = vertical ? cellHeight : cellWidth;
    float span = cell * list.Count;

    for (int i = 0; i < list.Count; i++)
    {
      UICustomScrollViewItem item = list[i];
      // Rows run down for a vertical grid and right for a horizontal one, so a row far up or left
      // of the centre takes a later index and one far down or right an earlier one.
      float distance = vertical ? center.y - item.transform.localPosition.y : item.transform.localPosition.x - center.x;
      while (Mathf.Abs(distance) > span * 0.5f)
      {
        int step = distance > 0f ? -list.Count : list.Count;
        int index = item.Index + step;
        if (!onDragChangeItem(index, item))
          break;
        item.Index = index;
        item.transform.localPosition = CellPosition(index);
        distance += distance > 0f ? -span : span;
      }
    }
  }

  private Vector3 CellPosition(int index)
  {
    if (arrangement == Arrangement.Vertical)
      return new Vector3(0f, -index * cellHeight, 0f);
    return new Vector3(index * cellWidth, 0f, 0f);
  }
}
