// Stand-in for the Vuforia AR SDK: BackgroundPlaneAbstractBehaviour, the base of the behaviour for the video background plane.
using UnityEngine;

namespace Vuforia
{
    public abstract class BackgroundPlaneAbstractBehaviour : MonoBehaviour
    {
    }
}
