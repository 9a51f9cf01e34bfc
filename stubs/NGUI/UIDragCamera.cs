// Stand-in for NGUI: UIDragCamera, which hands drags on the object to a draggable camera.
using UnityEngine;

public class UIDragCamera : MonoBehaviour
{
    public UIDraggableCamera draggableCamera;
}
