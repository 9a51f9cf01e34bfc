using UnityEngine;

/// <summary>
/// A scroll view along one axis whose content is the UICustomGrid below it. Moving the content
/// moves the panel and shifts its clip offset back by the same amount, lets the grid reuse its
/// rows, and keeps the drag frames' colliders over the view.
/// </summary>
public class UICustomScrollView : UIScrollView
{
  public enum Movement
  {
    Horizontal,
    Vertical,
  }

  public Movement movement = Movement.Vertical;

  /// <summary>
  /// Distance the content moves for one step of the scroll wheel.
  /// </summary>
  public float scrollWheelFactor = 50f;

  private UIPanel _panel;
  private UICustomGrid _grid;
  private bool _startKnown;
  private Vector3 _startPosition;
  private bool _pressed;

  public UIPanel panel
  {
    get
    {
      if (_panel == null)
        _panel = GetComponent<UIPanel>();
      return _panel;
    }
  }

  /// <summary>
  /// Back to where the content was first seen, then the rows are matched to it.
  /// </summary>
  public override void ResetPosition()
  {
    base.ResetPosition();
    RememberStart();
    MoveContent(_startPosition - panel.transform.localPosition);
  }

  /// <summary>
  /// x and y are shares (0 to 1) of the grid's length along the view's axis, counted from the
  /// start.
  /// </summary>
  public void SetDragAmount(float x, float y, bool updateScrollbars)
  {
    RememberStart();
    UICustomGrid grid = Grid;
    int count = grid != null ? grid.GetChildList().Count : 0;
    Vector3 target = _startPosition;
    if (movement == Movement.Vertical)
      target.y += y * (grid != null ? grid.cellHeight * count : 0f);
    else
      target.x -= x * (grid != null ? grid.cellWidth * count : 0f);
    MoveContent(target - panel.transform.localPosition);
    if (updateScrollbars && verticalScrollBar != null)
      verticalScrollBar.value = y;
  }

  /// <summary>
  /// A press starts a drag; on release the content stops, which the base view reports through
  /// onStoppedMoving.
  /// </summary>
  public void Press(bool pressed)
  {
    _pressed = pressed;
    if (pressed)
    {
      currentMomentum = Vector3.zero;
      if (onDragStarted != null)
        onDragStarted();
    }
  }

  /// <summary>
  /// Moves the content with the touch that is pressing it.
  /// </summary>
  public void Drag()
  {
    if (!_pressed || UICamera.currentTouch == null)
      return;
    Vector2 delta = UICamera.currentTouch.delta;
    Vector3 offset = movement == Movement.Vertical ? new Vector3(0f, delta.y, 0f) : new Vector3(delta.x, 0f, 0f);
    currentMomentum = offset;
    MoveContent(offset);
  }

  public void Scroll(float delta)
  {
    float distance = delta * scrollWheelFactor;
    MoveContent(movement == Movement.Vertical ? new Vector3(0f, -distance, 0f) : new Vector3(distance, 0f, 0f));
  }

  private UICustomGrid Grid
  {
    get
    {
      if (_grid == null)
        _grid = GetComponentInChildren<UICustomGrid>();
      return _grid;
    }
  }

  private void RememberStart()
  {
    if (_startKnown)
      return;
    _startKnown = true;
    _startPosition = panel.transform.localPosition;
  }

  private void MoveContent(Vector3 offset)
  {
    RememberStart();
    Transform t = panel.transform;
    t.localPosition += offset;
    panel.clipOffset -= new Vector2(offset.x, offset.y);

    if (Grid != null)
      Grid.WrapContent(t.TransformPoint(new Vector3(panel.clipOffset.x, panel.clipOffset.y, 0f)));

    foreach (Object frame in FindObjectsOfType(typeof(UICustomDragFrame)))
      ((UICustomDragFrame)frame).MoveCollider(this);
  }
}
