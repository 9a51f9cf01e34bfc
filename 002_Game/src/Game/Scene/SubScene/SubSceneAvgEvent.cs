using Game.Core.Event;
using Game.Core.Async;
using Game.Core.Exception;
using Game.Core.Audio;
using Game.Core.Gui.Panel;
using Game.Core.Network;
using Game.Core.Resource;
using Game.Core.Scene;
using Game.Core.Common;
using Game.Core.Localize;
using Game.Core.SaveData;
using Game.Core.SNS;
using Game.Core.NetWorking;
using Game.Core.Trace;
using Game.Gui.Common;
using Game.Gui.Dialog;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Avg;
using Game.Play.Event;
using Game.Avg;
using Game.Character;
using Game.Item;
using Game.Event;
using Game.Theme;
using Game.Scenario;
using Game.Play.Shop;
using Game.Battle;
using Game.Gem;
using Game.HappyEvent;
using Game.Album;

using PE_EVENT		= global::Event.Event;
using PE_EVENT_TYPE	= global::Event.EventType;



using UnityEngine;
using TitanUtil;
using TitanProto;

namespace Game.Scene.SubScene {
/// <summary>
/// Event type for this sub-scene. It adds nothing to EventBase.
/// </summary>
public sealed class SubSceneAvgEvent : EventBase {
}
} //namespace Game.Scene.SubScene
