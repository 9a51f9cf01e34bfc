// Stand-in for NGUI: UICenterOnChild, which picks the child of a scroll view nearest its centre.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public GameObject centeredObject { get; private set; }

    private void Start()
    {
        Recenter();
    }

    /// <summary>Registers with the scroll view above and takes the active child nearest to it as the centred one.</summary>
    public void Recenter()
    {
        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (scrollView == null)
        {
            return;
        }
        scrollView.centerOnChild = this;
        Vector3 center = scrollView.transform.position;
        float nearest = float.MaxValue;
        centeredObject = null;
        Transform t = transform;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            float distance = (child.position - center).sqrMagnitude;
            if (child.gameObject.activeInHierarchy && distance < nearest)
            {
                nearest = distance;
                centeredObject = child.gameObject;
            }
        }
    }
}
