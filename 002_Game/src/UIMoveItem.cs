using Game.Core.Event;
using Game.Gui.Event;
using UnityEngine;

/// <summary>
/// Lets an object be dragged by a copy of itself: the copy is made under the UIDragDropRoot above
/// (or the parent) when the drag starts, follows the touch, and is destroyed after the drop has
/// been reported with the object under the touch as the surface.
/// </summary>
public class UIMoveItem : MonoBehaviour
{
  private EventDispatcher<MoveItemEvent> _event;
  private bool _pressed;
  private GameObject _clone;

  public EventDispatcher<MoveItemEvent> Event
  {
    get
    {
      if (_event == null)
        _event = new EventDispatcher<MoveItemEvent>();
      return _event;
    }
  }

  private void OnPress(bool pressed)
  {
    _pressed = pressed && enabled;
    if (pressed || _clone == null)
      return;

    GameObject clone = _clone;
    _clone = null;
    Event.Dispatch(MoveItemEvent.ITEM_ON_DROP, new MoveItemEvent(gameObject, clone, UICamera.hoveredObject));
    Destroy(clone);
  }

  private void OnDrag(Vector2 delta)
  {
    if (!_pressed)
      return;

    if (_clone == null)
    {
      UIDragDropRoot root = NGUITools.FindInParents<UIDragDropRoot>(gameObject);
      GameObject parent = root != null ? root.gameObject : transform.parent.gameObject;
      _clone = NGUITools.AddChild(parent, gameObject);
      _clone.transform.position = transform.position;
      Destroy(_clone.GetComponent<UIMoveItem>());
      Event.Dispatch(MoveItemEvent.ITEM_ON_DRAG, new MoveItemEvent(gameObject, _clone));
      return;
    }

    _clone.transform.localPosition += new Vector3(delta.x, delta.y, 0f);
    Event.Dispatch(MoveItemEvent.ITEM_ON_MOVE, new MoveItemEvent(gameObject, _clone));
  }
}
