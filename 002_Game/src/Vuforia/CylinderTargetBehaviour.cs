using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class allows setting CylinderTarget properties at run time
    /// </summary>
    public class CylinderTargetBehaviour : CylinderTargetAbstractBehaviour
    {
    }
}
