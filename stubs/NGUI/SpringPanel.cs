// Stand-in for NGUI: SpringPanel, the spring that moves a panel to a target.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();
}
