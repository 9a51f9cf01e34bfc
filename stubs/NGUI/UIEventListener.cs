// Stand-in for NGUI: UIEventListener, delegates on an object that the input messages (OnClick, OnPress...) call.
using System;
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    /// <summary>Any value the caller wants to keep with the object.</summary>
    public object parameter;

    public Action<GameObject> onClick;
    public Action<GameObject, bool> onPress;
    public Action<GameObject, Vector2> onDrag;
    public Action<GameObject> onDragOver;

    /// <summary>The listener of the object, added if it has none.</summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }

    private void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    private void OnPress(bool isPressed)
    {
        if (onPress != null)
        {
            onPress(gameObject, isPressed);
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (onDrag != null)
        {
            onDrag(gameObject, delta);
        }
    }

    private void OnDragOver(GameObject draggedObject)
    {
        if (onDragOver != null)
        {
            onDragOver(gameObject);
        }
    }
}
