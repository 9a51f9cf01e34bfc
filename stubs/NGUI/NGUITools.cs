// Stand-in for NGUI: NGUITools, helpers that act on the engine's object hierarchy.
using UnityEngine;

public static class NGUITools
{
    /// <summary>A copy of the prefab placed under the parent at its origin, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        if (parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    /// <summary>True when the component is enabled and its object active.</summary>
    public static bool GetActive(Behaviour mb)
    {
        return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
    }

    /// <summary>Takes the children off at once, so the parent is empty, and destroys them (also called as transform.DestroyChildren()).</summary>
    public static void DestroyChildren(this Transform t)
    {
        while (t.childCount > 0)
        {
            Transform child = t.GetChild(0);
            child.SetParent(null);
            Object.Destroy(child.gameObject);
        }
    }

    /// <summary>The first T on the object or on one of its parents.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            T found = t.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static T FindInParents<T>(Transform trans) where T : Component
    {
        return trans != null ? FindInParents<T>(trans.gameObject) : null;
    }

    /// <summary>Puts the object and all its children on the layer.</summary>
    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            SetLayer(t.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>Raises the depth of every panel under an object that holds a panel, or else of every widget under it.</summary>
    public static void AdjustDepth(GameObject go, int adjustment)
    {
        if (go.GetComponent<UIPanel>() != null)
        {
            foreach (UIPanel panel in go.GetComponentsInChildren<UIPanel>(true))
            {
                panel.depth += adjustment;
            }
        }
        else
        {
            foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true))
            {
                widget.depth += adjustment;
            }
        }
    }
}
