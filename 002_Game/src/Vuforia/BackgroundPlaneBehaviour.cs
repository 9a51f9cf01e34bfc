using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class allows setting background plane properties at run time
    /// from typically a configuration script (see videobackground example scene)
    /// </summary>
    public class BackgroundPlaneBehaviour : BackgroundPlaneAbstractBehaviour
    {
    }
}
