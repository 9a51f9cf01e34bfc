using System.Collections.Generic;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Scene;
using Game.Play;
using Game.Play.Acc;
using Game.Play.Schedule;
using Game.Play.Session;
using Game.Scene.SubScene;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A fresh engine and a player logged in over TCP to the stand-in game server, as SceneLogin leaves
    /// it: a new account and its token from the stand-in web server, then the session; a test then drives
    /// Player.Instance's models and steps the player loop.
    /// </summary>
    public abstract class LoggedInGame : FreshEngine
    {
        protected readonly Server.GameServer Server = new Server.GameServer();
        protected readonly Server.WebServer Web = new Server.WebServer();
        private readonly string _acc;

        protected LoggedInGame()
        {
            int port = Server.Start(0);
            Web.Game = Server;
            Web.GameServerPort = port;
            Web.Start(GameConfigs.FreePort());
            GameConfigs.Install(Web.Root + "version", Web.Root);
            bool loggedIn = false;
            PlayerSession session = Player.Instance.PlayerSession;
            session.Event.AddListener(SessionEventType.SESSION_LOGGED_IN, e => loggedIn = true);
            session.Establish("127.0.0.1", port, AskToken(), "", 30f);
            Assert.True(EngineHost.RunUntil(() => loggedIn, 10f), "not logged in");
            _acc = Player.Instance.PlayerAcc.Acc;
        }

        /// <summary>The stand-in server's player of the logged-in account.</summary>
        protected Server.PlayerState ServerPlayer
        {
            get { return Server.PlayerOf(_acc); }
        }

        public override void Dispose()
        {
            GameConfigs.Uninstall();
            base.Dispose();
            Web.Stop();
            Server.Stop();
        }

        /// <summary>A login token for the device's account, asked for as SceneLogin.EstablishSession asks.</summary>
        protected static string AskToken()
        {
            PlayerAcc acc = Player.Instance.PlayerAcc;
            if (string.IsNullOrEmpty(acc.Auid))
            {
                acc.Auid = Done(acc.AskLoginAcc(1, acc.Duid)).Auid;
            }
            var tokenReq = Done(acc.AskLoginToken(1, ClientPrefs.LoginAuid, acc.Duid));
            Assert.Null(tokenReq.Error);
            acc.Acc = tokenReq.Acc;
            return tokenReq.Token;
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

        /// <summary>SceneGlobal and the start menu as the current scene, where rewards are claimed; PlayerMission's
        /// notice of a reward's items asks both.</summary>
        protected static void AtStartMenu()
        {
            GlobalScene.Build();
            var menu = new GameObject("start_menu");
            menu.SetActive(false);
            SceneManager.Instance.RegisterCurScene(menu.AddComponent<SubSceneStartMenu>());
        }

        /// <summary>Plays into the next day: plans it outdoor for the week (PlayerSchedule) and starts it as SubSceneMap
        /// does (PlayerMap's schedule verify).</summary>
        protected static void NextDay()
        {
            PlayerSchedule schedule = Player.Instance.PlayerSchedule;
            Done(schedule.SendDayReq(), "the day");
            schedule[schedule.Day + 1] = (int)ScheduleIdDefine.Outdoor;
            Assert.Null(Done(schedule.SendSetScheduleReq(false, 0), "the plan").Error);
            Assert.Null(Done(Player.Instance.PlayerMap.SendScheduleVerifyReq(), "the next day").Error);
        }
    }
}
