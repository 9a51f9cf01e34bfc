using UnityEngine;

[AddComponentMenu("UJComponent/interaction/Custom Drag Frame")]
[RequireComponent(typeof(BoxCollider))]
public class UICustomDragFrame : MonoBehaviour
{
  public UICustomScrollView _scrollView;

  [HideInInspector] [SerializeField] private UICustomScrollView _draggablePanel;

  private UIPanel _panel;
  private BoxCollider _boxCollider;

  private Transform _mTrans;
  private UICustomScrollView _mScroll;
  private bool _mAutoFind;
  private bool _mStarted;
  private Vector3 _center;

  /// <summary>
  /// Keeps the collider over the visible area. It shifts the original center by the panel's clip
  /// offset along the scroll axis, so center y 0 with clipOffset.y -300 gives -300. Calls for other
  /// scroll views are ignored.
  /// </summary>
  public void MoveCollider(UICustomScrollView parent)
  {
    if (parent != _scrollView)
      return;

    if (_panel == null)
      _panel = _scrollView.gameObject.GetComponent<UIPanel>();

    if (_scrollView.movement == UICustomScrollView.Movement.Vertical)
      _boxCollider.center = new Vector3(_center.x, _center.y + _panel.clipOffset.y, _center.z);
    else
      _boxCollider.center = new Vector3(_center.x + _panel.clipOffset.x, _center.y, _center.z);
  }

  private void Awake()
  {
    // The panel is taken here if _scrollView is already assigned, otherwise on the first
    // MoveCollider. The collider's original center is stored once here.
    _boxCollider = gameObject.GetComponent<BoxCollider>();
    _center = _boxCollider.center;
    if (_scrollView != null)
      _panel = _scrollView.gameObject.GetComponent<UIPanel>();
  }

  private void OnEnable()
  {
    _mTrans = transform;

    // Fallback in case the user hasn't updated yet and is still using 'draggablePanel'
    if (_scrollView == null && _draggablePanel != null)
    {
      _scrollView = _draggablePanel;
      _draggablePanel = null;
    }

    // Skipped on the first enable, because Start performs the first search.
    if (_mStarted && (_mAutoFind || _mScroll == null))
      FindScrollView();
  }

  private void Start()
  {
    _mStarted = true;
    FindScrollView();
  }

  private void Update()
  {
  }

  private void FindScrollView()
  {
    // Figure out the scroll view that should be affected by the movement
    UICustomScrollView sv = NGUITools.FindInParents<UICustomScrollView>(_mTrans);

    // Auto-find is set when the scroll view came from, or matches, the nearest parent, so it can
    // be looked up again after a release.
    if (_scrollView == null)
    {
      _scrollView = sv;
      _mAutoFind = true;
    }
    else if (_scrollView == sv)
    {
      _mAutoFind = true;
    }
    _mScroll = _scrollView;
  }

  // Forward the press onto the parent scroll view
  private void OnPress(bool pressed)
  {
    if (_mAutoFind && _mScroll != _scrollView)
    {
      _mScroll = _scrollView;
      _mAutoFind = false;
    }
    if (_scrollView != null && enabled && NGUITools.GetActive(gameObject))
    {
      _scrollView.Press(pressed);

      if (!pressed && _mAutoFind)
      {
        // After release, an auto-found scroll view is looked up again from the current parents.
        _scrollView = NGUITools.FindInParents<UICustomScrollView>(_mTrans);
        _mScroll = _scrollView;
      }
    }
  }

  // Forward the drag onto the parent scroll view
  private void OnDrag(Vector2 delta)
  {
    // GetActive(this) requires the component enabled and its object active.
    if (_scrollView != null && NGUITools.GetActive(this)) _scrollView.Drag();
  }

  // Forward the scroll event onto the parent scroll view
  private void OnScroll(float delta)
  {
    if (_scrollView != null && NGUITools.GetActive(this)) _scrollView.Scroll(delta);
  }
}
