// Stand-in for NGUI: UIDragDropContainer, a place that dragged items may be dropped into.
using UnityEngine;

public class UIDragDropContainer : MonoBehaviour
{
}
