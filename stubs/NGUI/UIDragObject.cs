// Stand-in for NGUI: UIDragObject, which moves a target as the object is dragged.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
    public Transform target;
    public float momentumAmount = 35f;
}
