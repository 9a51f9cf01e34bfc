/*
 * Event carrying one untyped payload in Value; its two int constants name codes for clip-start and
 * wound triggers.
 */
namespace Game.Battle
{
  using Game.Core.Event;
  using System.Runtime.CompilerServices;
  using UnityEngine;

  public sealed class BattleScriptEvent : EventBase
  {
    public const int ClipStartToPlay = 1;
    public const int WoundTriggered = 2;

    private object _value;

    public BattleScriptEvent(object value)
    {
      this._value = value;
    }

    public object Value
    {
      get { return this._value; }
    }
  }
}
