/*
 * Each query reads Unity's Input for the current frame. It uses the touch at that index when
 * enough touches exist. Otherwise it falls back to the left mouse button, which answers only for
 * index 0.
 */
using UnityEngine;

/// <summary>
/// Touch input by touch index; without touches the mouse stands for touch 0.
/// </summary>
public static class GameInputHelper
{
    public static bool IsTouchDown(int index = 0)
    {
        if (Input.touchCount > index)
            return Input.GetTouch(index).phase == TouchPhase.Began;
        return index == 0 && Input.GetMouseButtonDown(0);
    }

    public static bool IsTouchUp(int index = 0)
    {
        if (Input.touchCount > index)
        {
            TouchPhase phase = Input.GetTouch(index).phase;
            // A cancelled touch counts as a release, so a touch the system interrupts still ends.
            return phase == TouchPhase.Ended || phase == TouchPhase.Canceled;
        }
        return index == 0 && Input.GetMouseButtonUp(0);
    }

    public static bool IsKeepingTouch(int index = 0)
    {
        if (Input.touchCount > index)
        {
            TouchPhase phase = Input.GetTouch(index).phase;
            return phase != TouchPhase.Ended && phase != TouchPhase.Canceled;
        }
        return index == 0 && Input.GetMouseButton(0);
    }

    public static Vector3 GetScreenPosition(int index = 0)
    {
        if (Input.touchCount > index)
            return Input.GetTouch(index).position;
        // With no touch at the index, this returns the mouse position for any index, not only 0.
        return Input.mousePosition;
    }
}
