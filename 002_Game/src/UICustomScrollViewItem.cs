using UnityEngine;

/// <summary>
/// A reused row of a UICustomGrid; Index is the data entry it shows, -1 before the grid has placed
/// it.
/// </summary>
public class UICustomScrollViewItem : MonoBehaviour
{
  private int _index = -1;

  public int Index
  {
    get { return _index; }
    set { _index = value; }
  }
}
