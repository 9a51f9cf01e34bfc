using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Game.Play;
using Game.Play.Session;
using SolbeNix;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Job: log in over TCP. Player's PlayerSession connects through StackCore/NetCore to the stand-in
    // game server with a token from the web server's token API, logs in, gets the "established" push and
    // raises LoggedIn; heartbeats follow.
    public class SessionLoginTests : LoggedInGame
    {
        [Fact]
        public void LogInRaisesLoggedInAndHeartbeatsAreAnswered()
        {
            int heartbeats = 0;
            Server.RequestReceived += r => { if (r.index == 49) heartbeats++; };
            var errors = new List<string>();
            Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Error) errors.Add(text); });
            PlayerSession session = Player.Instance.PlayerSession;
            Assert.True(session.IsSessionEstablished);

            // A heartbeat goes every 5.1 s; each must be answered within 3 s.
            EngineHost.RunUntil(() => false, 12f, 0.1f);
            Assert.True(heartbeats >= 2, "heartbeats sent: " + heartbeats);
            Assert.DoesNotContain(errors, e => e.Contains("heartbeat"));
            Assert.True(session.IsSessionEstablished);
        }

        [Fact]
        public void AnUnknownTokenIsRefusedAndTheNextLoginWithAnIssuedOneSucceeds()
        {
            ServerPlayer.Name = "Alice";
            ReturnToPrelogin();
            PlayerSession session = Player.Instance.PlayerSession;
            bool disconnected = false;
            session.Event.AddListener(SessionEventType.SESSION_DISCONNECTED, e => disconnected = true);
            EstablishRequest refused = Done(session.Establish("127.0.0.1", Web.GameServerPort, "not-issued", "", 30f));
            Assert.Equal(SessionExceptionNo.LOGIN_AUTH_FAILED, refused.SessionException.No);
            // The server closes the connection; on that the login scene goes back to prelogin.
            Until(() => disconnected, "the server closing the connection");
            Assert.False(session.IsSessionEstablished);

            ReturnToPrelogin();
            EstablishRequest login = Done(Player.Instance.PlayerSession.Establish("127.0.0.1", Web.GameServerPort, AskToken(), "", 30f));
            Assert.Null(login.SessionException);
            Assert.True(login.IsLoggedIn);
            Done(Player.Instance.PlayerNaming.SendRetrieveRpcRequest());
            Assert.Equal("Alice", Player.Instance.PlayerNaming.GetName());
        }

        [Fact]
        public void ALoginThatTimedOutNoLongerCountsAsEstablishing()
        {
            ReturnToPrelogin();
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                PlayerSession session = Player.Instance.PlayerSession;
                EstablishRequest unanswered = Done(session.Establish("127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port, "token", "", 1f));
                Assert.True(unanswered.TimeOut);
                Assert.False(session.IsSessionEstablishing);
            }
            finally
            {
                silent.Stop();
            }
        }

        /// <summary>What ScenePrelogin does to the session: the player and the network stack are destroyed and made anew.</summary>
        private static void ReturnToPrelogin()
        {
            Object.Destroy(Player.Instance.gameObject);
            Object.Destroy(StackCore.Instance.gameObject);
            EngineHost.Step(1f / 30f);
        }
    }
}
