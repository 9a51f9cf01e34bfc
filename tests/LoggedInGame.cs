using System;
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
    public abstract class LoggedInGame : IDisposable
    {
        protected readonly Server.GameServer Server = new Server.GameServer();

        protected LoggedInGame()
        {
            EngineHost.Reset();
            int port = Server.Start(0);
            bool loggedIn = false;
            PlayerSession session = Player.Instance.PlayerSession;
            session.Event.AddListener(SessionEventType.SESSION_LOGGED_IN, e => loggedIn = true);
            session.Establish("127.0.0.1", port, "token", "", 30f);
            Assert.True(EngineHost.RunUntil(() => loggedIn, 10f), "not logged in");
        }

        public virtual void Dispose()
        {
            EngineHost.Reset();
            Server.Stop();
        }

        /// <summary>Steps frames until done() holds; fails after ten simulated seconds.</summary>
        protected static void Until(Func<bool> done, string what)
        {
            Assert.True(EngineHost.RunUntil(done, 10f), "timed out waiting for " + what);
        }
    }
}
