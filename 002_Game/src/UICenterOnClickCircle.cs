using UnityEngine;

/// <summary>
/// Attaching this script to some object and then scripting its OnClick() function will make the scroll view
/// attempt to center on the specified child when that child is clicked on.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Center Scroll View on Click")]
public class UICenterOnClickCircle : MonoBehaviour
{
  /// <summary>
  /// Snaps the nearest UICenterOnChildCircle parent to this object. The click is ignored while that
  /// component is disabled.
  /// </summary>
  private void OnClick()
  {
    UICenterOnChildCircle cent = NGUITools.FindInParents<UICenterOnChildCircle>(gameObject);

    if (cent != null)
    {
      if (cent.enabled) cent.CenterOn(transform);
    }
  }
}
