// Stand-in for the Vuforia AR SDK: CylinderTargetAbstractBehaviour, the base of the behaviour for a cylinder-shaped image target.
using UnityEngine;

namespace Vuforia
{
    public abstract class CylinderTargetAbstractBehaviour : MonoBehaviour
    {
    }
}
