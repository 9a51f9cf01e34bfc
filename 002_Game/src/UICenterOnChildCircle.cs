/*
 * Centers a circular scroll view on the child nearest the panel's center by turning the grid's
 * angle offset. Recenter finds the parent UIScrollViewCircle on first use, registers itself as its
 * centerOnChild and subscribes to onDragFinished, so each finished drag recenters again. It then
 * picks the nearest active child and hands it to CenterOn. CenterOn converts that child's angle
 * into a rounded change of grid.IndexAngleOffset, asks the grid to reposition and reports the
 * centered object through onCenter.
 */
using UnityEngine;

public class UICenterOnChildCircle : MonoBehaviour
{
  public delegate void OnCenterCallback(GameObject centeredObject);

  public float springStrength = 8f;
  public float centerAngle = 90;
  public float nextPageThreshold;
  public SpringPanel.OnFinished onFinished;
  public OnCenterCallback onCenter;
  private UIScrollViewCircle mScrollView;
  private GameObject mCenteredObject;

  public GameObject centeredObject
  {
    get { return mCenteredObject; }
  }

  private void Start()
  {
    Recenter();
  }

  /// <summary>
  /// Enabling and disabling register and clear this component as the scroll view's centerOnChild,
  /// once the scroll view has been found.
  /// </summary>
  private void OnEnable()
  {
    if (mScrollView)
    {
      mScrollView.centerOnChild = this;
    }
  }

  private void OnDisable()
  {
    if (mScrollView)
    {
      mScrollView.centerOnChild = null;
    }
  }

  /// <summary>
  /// Auto-center on the child when the scroll view has finished dragging.
  /// </summary>

  private void OnDragFinished()
  {
    if (!enabled)
      return;
    Recenter();
  }

  /// <summary>
  /// Keeps the threshold non-negative when it is edited in the inspector.
  /// </summary>
  private void OnValidate()
  {
    nextPageThreshold = Mathf.Abs(nextPageThreshold);
  }

  /// <summary>
  /// Center the draggable list on its current child.
  /// </summary>

  [ContextMenu("Execute")]
  public void Recenter()
  {
    if (mScrollView == null)
    {
      // The lookup and subscription happen only while mScrollView is null, so OnDragFinished is
      // added once; with no scroll view found, the component disables itself.
      mScrollView = NGUITools.FindInParents<UIScrollViewCircle>(gameObject);

      if (mScrollView == null)
      {
        Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);

        enabled = false;
        return;
      }
      else if (mScrollView)
      {
        mScrollView.centerOnChild = this;
        mScrollView.onDragFinished += OnDragFinished;
      }
    }

    if (mScrollView.panel == null) return;

    // Calculate the panel's center in world coordinates
    Vector3[] corners = mScrollView.panel.worldCorners;
    // The midpoint of two opposite panel corners gives the panel's world center.
    Vector3 panelCenter = (corners[2] + corners[0])*0.5f;

    Transform myTransform = transform;

    Vector3 pickingPoint = panelCenter;
    // Find the closest child to the picking point
    if (myTransform.childCount == 0) return;

    float min = float.MaxValue;
    Transform closest = null;
    int closestIndex = 0;
    int closestActiveIndex = 0;
    int i = 0;
    int count = myTransform.childCount;
    int activeChildCount = 0;
    for (; i < count; i++)
    {
      Transform t = myTransform.GetChild(i);
      // Inactive children are skipped; the smallest squared distance wins, and on a tie the
      // earlier child stays.
      if (!t.gameObject.activeInHierarchy) continue;

      float sqrDist = Vector3.SqrMagnitude(t.position - pickingPoint);
      if (sqrDist < min)
      {
        min = sqrDist;
        closest = t;
        closestIndex = i;
        closestActiveIndex = activeChildCount;
      }
      activeChildCount++;
    }
    #region Next/Prev child logic
    if (nextPageThreshold > 0.0f && UICamera.currentTouch != null &&
        mCenteredObject != null && mCenteredObject.transform == myTransform.GetChild(closestIndex))
    {
      float localDragAvrage = 0;
      if (Mathf.Abs(localDragAvrage) > nextPageThreshold)
      {
        UIGrid grid = GetComponent<UIGrid>();
        if (grid != null && grid.sorting != UIGrid.Sorting.None)
        {
          var list = grid.GetChildList();
          if (localDragAvrage > nextPageThreshold)
          {
            if (closestActiveIndex > 0)
              closest = list[closestActiveIndex - 1];
            else
              closest = list[0];
          }
          else if (localDragAvrage < -nextPageThreshold)
          {
            if (closestActiveIndex < list.Count - 1)
              closest = list[closestActiveIndex + 1];
            else
              closest = list[list.Count - 1];
          }
        }
        else
        {
          Debug.LogWarning("Next Page Threshold requires a sorted UIGrid in order to work properly", this);
        }
      }
    }
    #endregion
    // Center on the child
    CenterOn(closest, panelCenter);
  }

  /// <summary>
  /// A null target or a missing panel clears the centered object, and onCenter is still called with
  /// null.
  /// </summary>
  private void CenterOn(Transform target, Vector3 panelCenter)
  {
    if (target != null && mScrollView != null && mScrollView.panel != null)
    {
      Transform panelTrans = mScrollView.panel.cachedTransform;
      mCenteredObject = target.gameObject;

      // Figure out the difference between the chosen child and the panel's center in local coordinates
      Vector3 cp = panelTrans.InverseTransformPoint(target.position);
      Vector3 cc = panelTrans.InverseTransformPoint(panelCenter);
      Vector3 localOffset = cp - cc;

      // Offset shouldn't occur if blocked
      localOffset.z = 0f;

      // You can't scroll force than 180 angle. So, select the short angle.
      float difAngle = Vector3.Angle(Vector3.up, target.position - mScrollView.grid.transform.position);
      // Vector3.Angle gives an unsigned angle from up, between 0 and 180, so the shorter way round
      // is used. The gap to centerAngle is divided by the grid's cellSize and negated: an angle of
      // 120 with centerAngle 90 and cellSize 30 gives -1, so IndexAngleOffset moves by one step.
      float updateAngle = (difAngle - centerAngle)/mScrollView.grid.cellSize*-1;

      // Rounding keeps the offset on whole values, and repositionNow makes the grid lay its
      // children out again at the new offset.
      float offsetAngle = Mathf.Round(mScrollView.grid.IndexAngleOffset + updateAngle);
      mScrollView.grid.IndexAngleOffset = offsetAngle;
      mScrollView.grid.repositionNow = true;
    }
    else
    {
      mCenteredObject = null;
    }

    if (onCenter != null)
      onCenter(mCenteredObject);
  }

  /// <summary>
  /// Public entry point for clicks: computes the panel center the same way as Recenter and does
  /// nothing until the scroll view has been found.
  /// </summary>
  public void CenterOn(Transform target)
  {
    if (mScrollView != null && mScrollView.panel != null)
    {
      Vector3[] worldCorners = mScrollView.panel.worldCorners;
      Vector3 panelCenter = (worldCorners[2] + worldCorners[0])*0.5f;
      CenterOn(target, panelCenter);
    }
  }

  /// <summary>
  /// Runs the same nearest-active-child search as Recenter without moving anything; it reads
  /// mScrollView, which Recenter sets.
  /// </summary>
  public GameObject GetCenterObject()
  {
    var myTransform = transform;
    if (myTransform.childCount == 0) return null;

    Vector3[] corners = mScrollView.panel.worldCorners;
    Vector3 panelCenter = (corners[2] + corners[0])*0.5f;

    float min = float.MaxValue;
    Transform closest = null;
    int i = 0;
    int count = myTransform.childCount;
    for (; i < count; i++)
    {
      Transform t = myTransform.GetChild(i);
      if (!t.gameObject.activeInHierarchy) continue;

      float sqrDist = Vector3.SqrMagnitude(t.position - panelCenter);
      if (sqrDist < min)
      {
        min = sqrDist;
        closest = t;
      }
    }
    return closest.gameObject;
  }
}
