// Stand-in for NGUI: UIPanel, the holder of widgets (alpha, depth, clipping offset).
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] private float _alpha = 1f;
    [SerializeField] private int _depth;
    [SerializeField] private Vector2 _clipOffset;

    public override float alpha
    {
        get { return _alpha; }
        set { _alpha = value; }
    }

    public int depth
    {
        get { return _depth; }
        set { _depth = value; }
    }

    public Vector2 clipOffset
    {
        get { return _clipOffset; }
        set { _clipOffset = value; }
    }

    /// <summary>
    /// The corners of the panel's view in world space (bottom-left, top-left, top-right, bottom-right): the window's
    /// size around the clipping offset.
    /// </summary>
    public Vector3[] worldCorners
    {
        get
        {
            Vector2 half = GetWindowSize() * 0.5f;
            Transform t = transform;
            return new[]
            {
                t.TransformPoint(new Vector3(_clipOffset.x - half.x, _clipOffset.y - half.y, 0f)),
                t.TransformPoint(new Vector3(_clipOffset.x - half.x, _clipOffset.y + half.y, 0f)),
                t.TransformPoint(new Vector3(_clipOffset.x + half.x, _clipOffset.y + half.y, 0f)),
                t.TransformPoint(new Vector3(_clipOffset.x + half.x, _clipOffset.y - half.y, 0f)),
            };
        }
    }

    /// <summary>The screen's size in the units of the UIRoot above, whose active height fills the screen.</summary>
    public Vector2 GetWindowSize()
    {
        Vector2 size = new Vector2(Screen.width, Screen.height);
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        if (root != null && Screen.height > 0)
        {
            size *= root.activeHeight / (float)Screen.height;
        }
        return size;
    }
}
