using System.Collections.Generic;
using Game.Play;
using Game.Play.Session;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Job: log in over TCP. Player's PlayerSession connects through StackCore/NetCore to the
    // stand-in game server, logs in, gets the "established" push and raises LoggedIn; heartbeats follow.
    public class SessionLoginTests : FreshEngine
    {
        readonly Server.GameServer _server = new Server.GameServer();
        readonly int _port;

        public SessionLoginTests()
        {
            _port = _server.Start(0);
        }

        public override void Dispose()
        {
            base.Dispose();
            _server.Stop();
        }

        [Fact]
        public void LogInRaisesLoggedInAndHeartbeatsAreAnswered()
        {
            int heartbeats = 0;
            _server.RequestReceived += r => { if (r.index == 49) heartbeats++; };
            var errors = new List<string>();
            Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Error) errors.Add(text); });

            PlayerSession session = Player.Instance.PlayerSession;
            bool loggedIn = false;
            session.Event.AddListener(SessionEventType.SESSION_LOGGED_IN, e => loggedIn = true);
            EstablishRequest req = session.Establish("127.0.0.1", _port, "token", "", 30f);

            Assert.True(EngineHost.RunUntil(() => loggedIn, 10f));
            Assert.Null(req.SessionException);
            Assert.True(session.IsSessionEstablished);

            // The first heartbeat goes at once, the next after 5.1 s; each must be answered within 3 s.
            EngineHost.RunUntil(() => false, 12f, 0.1f);
            Assert.True(heartbeats >= 2, "heartbeats sent: " + heartbeats);
            Assert.DoesNotContain(errors, e => e.Contains("heartbeat"));
            Assert.True(session.IsSessionEstablished);
        }

        [Theory]
        [InlineData(0x10u, SessionExceptionNo.LOGIN_AUTH_FAILED, false)]
        [InlineData(0x05u, SessionExceptionNo.LOGIN_LIMIT_REACHED, false)]
        [InlineData(0x01u, SessionExceptionNo.LOGIN_TIMEOUT, false)]
        [InlineData(0x04u, SessionExceptionNo.LOGIN_ERROR, true)]
        public void RefusedLoginFailsWithItsErrno(uint errno, int expectedNo, bool concurrent)
        {
            _server.LoginErrno = errno;
            PlayerSession session = Player.Instance.PlayerSession;
            bool loggedIn = false, concurrentRaised = false;
            session.Event.AddListener(SessionEventType.SESSION_LOGGED_IN, e => loggedIn = true);
            session.Event.AddListener(SessionEventType.SESSION_CONCURRENT, e => concurrentRaised = true);
            EstablishRequest req = session.Establish("127.0.0.1", _port, "token", "", 30f);

            Assert.True(EngineHost.RunUntil(() => req.IsDone, 10f));
            Assert.Equal(expectedNo, req.SessionException.No);
            Assert.False(session.IsSessionEstablished);
            EngineHost.RunUntil(() => false, 1f);
            Assert.False(loggedIn);
            Assert.Equal(concurrent, concurrentRaised);
        }
    }
}
