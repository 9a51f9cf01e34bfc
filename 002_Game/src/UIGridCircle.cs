using UnityEngine;

/// <summary>
/// Lays the active children out on a circle around this object. Angles are in degrees, clockwise
/// from straight up: child i sits at startAngle + (IndexAngleOffset - i) * cellSize, so child
/// IndexAngleOffset sits at startAngle.
/// </summary>
public class UIGridCircle : MonoBehaviour
{
  public delegate void OnReposition();

  public float radius = 200f;
  public float cellSize = 60f;
  public float startAngle = 90f;
  public bool repositionNow;
  public OnReposition onReposition;

  private float _indexAngleOffset;

  public float IndexAngleOffset
  {
    get { return _indexAngleOffset; }
    set { _indexAngleOffset = value; }
  }

  private void Start()
  {
    Reposition();
  }

  private void Update()
  {
    if (repositionNow)
    {
      repositionNow = false;
      Reposition();
    }
  }

  public void Reposition()
  {
    Transform t = transform;
    int i = 0;
    for (int c = 0; c < t.childCount; c++)
    {
      Transform child = t.GetChild(c);
      if (!child.gameObject.activeSelf)
        continue;
      float angle = (startAngle + (_indexAngleOffset - i) * cellSize) * Mathf.Deg2Rad;
      child.localPosition = new Vector3(Mathf.Sin(angle) * radius, Mathf.Cos(angle) * radius, 0f);
      i++;
    }

    if (onReposition != null)
      onReposition();
  }
}
