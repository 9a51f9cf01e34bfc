// Stand-in for NGUI: UIAnchor, which pins an object to a side of the UI camera's view.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        Center,
    }

    public Side side = Side.Center;
    public Camera uiCamera;
}
