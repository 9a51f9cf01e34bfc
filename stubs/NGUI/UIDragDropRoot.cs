// Stand-in for NGUI: UIDragDropRoot, the object that dragged items are moved under while dragged.
using UnityEngine;

public class UIDragDropRoot : MonoBehaviour
{
}
