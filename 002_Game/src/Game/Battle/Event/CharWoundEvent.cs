/*
 * Event holding one wound's details: whether the character fell, whether it was a headshot, and
 * its side.
 */
namespace Game.Battle.Event
{
  using Game.Core.Event;
  using System.Runtime.CompilerServices;
  using UnityEngine;

  public class CharWoundEvent : EventBase
  {
    public bool isFall;
    public bool isHeadshot;
    public int side;

    public CharWoundEvent(bool isFall, bool isHeadshot, int side)
    {
      this.isFall = isFall;
      this.isHeadshot = isHeadshot;
      this.side = side;
    }
  }
}
