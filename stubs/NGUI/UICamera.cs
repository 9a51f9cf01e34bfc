// Stand-in for NGUI: UICamera, the camera that turns input into UI events.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>A touch or mouse pointer being processed.</summary>
    public class MouseOrTouch
    {
        /// <summary>How far the pointer moved since the last frame.</summary>
        public Vector2 delta;
    }

    /// <summary>The touch being processed; none, as the stand-in has no input.</summary>
    public static MouseOrTouch currentTouch;

    /// <summary>The object under the pointer; none, as the stand-in has no input.</summary>
    public static GameObject hoveredObject;

    /// <summary>True while a text field has the keyboard focus.</summary>
    public static bool inputHasFocus
    {
        get { return UIInput.selection != null; }
    }
}
