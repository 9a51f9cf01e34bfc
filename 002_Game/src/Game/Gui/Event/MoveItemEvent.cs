/*
 * Event payload for item drag and drop, carrying the dragged object, its clone and, when built
 * with three arguments, the surface it was dropped on.
 */
using Game.Core.Event;
using UnityEngine;

namespace Game.Gui.Event
{
  public class MoveItemEvent : EventBase
  {
    /// <summary>
    /// Event ids for drag, drop and move.
    /// </summary>
    public const int ITEM_ON_DRAG = 1;
    public const int ITEM_ON_DROP = 2;
    public const int ITEM_ON_MOVE = 3;

    public MoveItemEvent(GameObject go, GameObject clone)
    {
      source = go;
      this.clone = clone;
    }

    public MoveItemEvent(GameObject go, GameObject clone, GameObject surface)
    {
      source = go;
      this.clone = clone;
      dropSurface = surface;
    }

    public GameObject source { get; private set; }
    public GameObject clone { get; private set; }
    public GameObject dropSurface { get; private set; }
  }
}
