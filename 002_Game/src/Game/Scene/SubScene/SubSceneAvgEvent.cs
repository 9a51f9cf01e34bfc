/*
 * Declares SubSceneAvgEvent as a sealed subclass of EventBase with no members of its own; the
 * PE_EVENT and PE_EVENT_TYPE aliases name the player event class and its reply command type.
 */
using Game.Core.Event;
using Game.Core.Async;
using Game.Core.Audio;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Core.Common;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Avg;
using Game.Play.Event;
using Game.Avg;
using Game.Play.Shop;
using Game.Battle;

using PE_EVENT		= global::Game.Play.Event.PlayerEvent;
using PE_EVENT_TYPE	= global::Game.Play.Event.RpcReplyCmd;



using UnityEngine;

namespace Game.Scene.SubScene {
public sealed class SubSceneAvgEvent : EventBase {
}
} //namespace Game.Scene.SubScene
