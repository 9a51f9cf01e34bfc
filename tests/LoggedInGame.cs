using System.Collections.Generic;
using Game.Core.Event;
using Game.Play;
using Game.Play.Session;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A fresh engine and a player logged in over TCP to the stand-in game server, as SceneLogin leaves
    /// it; a test then drives Player.Instance's models and steps the player loop.
    /// </summary>
    public abstract class LoggedInGame : FreshEngine
    {
        protected readonly Server.GameServer Server = new Server.GameServer();

        protected LoggedInGame()
        {
            int port = Server.Start(0);
            bool loggedIn = false;
            PlayerSession session = Player.Instance.PlayerSession;
            session.Event.AddListener(SessionEventType.SESSION_LOGGED_IN, e => loggedIn = true);
            session.Establish("127.0.0.1", port, "token", "", 30f);
            Assert.True(EngineHost.RunUntil(() => loggedIn, 10f), "not logged in");
        }

        public override void Dispose()
        {
            base.Dispose();
            Server.Stop();
        }

        /// <summary>Records each event of the given types, in order.</summary>
        protected static List<KeyValuePair<int, T>> Record<T>(EventDispatcher<T> dispatcher, params int[] types) where T : EventBase
        {
            var events = new List<KeyValuePair<int, T>>();
            foreach (int type in types)
            {
                dispatcher.AddListener(type, e => events.Add(new KeyValuePair<int, T>(type, e)));
            }
            return events;
        }
    }
}
