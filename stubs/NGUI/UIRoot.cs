// Stand-in for NGUI: UIRoot, the top of a UI hierarchy and the size the UI is laid out for.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int manualWidth = 1280;
    public int manualHeight = 720;

    /// <summary>The height the UI is laid out for; the stand-in always uses the manual height.</summary>
    public int activeHeight
    {
        get { return manualHeight; }
    }
}
