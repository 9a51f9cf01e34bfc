using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A MonoBehaviour that implements Cloud Recognition.
    /// </summary>
    public class CloudRecoBehaviour : CloudRecoAbstractBehaviour
    {
    }
}
