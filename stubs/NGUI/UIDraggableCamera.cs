// Stand-in for NGUI: UIDraggableCamera, a camera moved by dragging.
using UnityEngine;

public class UIDraggableCamera : MonoBehaviour
{
}
