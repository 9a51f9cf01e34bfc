using UnityEngine;

/// <summary>
/// A circular scroll view: dragging it turns its UIGridCircle by the angle the touch covers along
/// the circle, and releasing it reports onDragFinished (which UICenterOnChildCircle snaps on).
/// </summary>
public class UIScrollViewCircle : MonoBehaviour
{
  public delegate void OnDragFinished();

  public UIGridCircle grid;
  public UICenterOnChildCircle centerOnChild;
  public OnDragFinished onDragFinished;

  private UIPanel _panel;

  public UIPanel panel
  {
    get
    {
      if (_panel == null)
        _panel = GetComponent<UIPanel>();
      return _panel;
    }
  }

  private void OnPress(bool pressed)
  {
    if (!enabled || pressed)
      return;
    if (onDragFinished != null)
      onDragFinished();
  }

  private void OnDrag(Vector2 delta)
  {
    if (!enabled || grid == null)
      return;
    float angle = delta.x / grid.radius * Mathf.Rad2Deg;
    grid.IndexAngleOffset += angle / grid.cellSize;
    grid.repositionNow = true;
  }
}
