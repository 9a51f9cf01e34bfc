// Stand-in for NGUI: UIScrollView, a dragged view of content larger than its panel.
using System;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public UIProgressBar verticalScrollBar;

    /// <summary>The child-centring component below the view; it registers itself.</summary>
    public UICenterOnChild centerOnChild;

    /// <summary>Motion still to be spent; the stand-in spends it in one frame.</summary>
    public Vector3 currentMomentum = Vector3.zero;

    public Action onDragStarted;
    public Action onStoppedMoving;

    private void Update()
    {
        if (currentMomentum != Vector3.zero)
        {
            currentMomentum = Vector3.zero;
            if (onStoppedMoving != null)
            {
                onStoppedMoving();
            }
        }
    }

    /// <summary>Back to the start of the content, at rest.</summary>
    public virtual void ResetPosition()
    {
        currentMomentum = Vector3.zero;
    }
}
