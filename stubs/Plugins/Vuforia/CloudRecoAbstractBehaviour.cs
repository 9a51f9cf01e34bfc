// Stand-in for the Vuforia AR SDK: CloudRecoAbstractBehaviour, the base of the behaviour for cloud image recognition.
using UnityEngine;

namespace Vuforia
{
    public abstract class CloudRecoAbstractBehaviour : MonoBehaviour
    {
    }
}
