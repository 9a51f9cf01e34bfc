/*
 * Types lines into the console input that the host builds for the init level, and checks what
 * reaches the server and what is printed. Requests are collected from the server's RequestReceived
 * under a lock and filtered by index. Printed lines come from TitanConsole's OnOutput, which the
 * constructor subscribes to and Dispose unsubscribes from. Profile lookups are also called
 * directly on PlayerShareInfo to check how replies are decoded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Game.Play;
using Game.Play.ShareInfo;
using Host;
using TitanConsole;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Job: in-game console. What is typed into TitanConsole goes to PlayerGm ("/", idx 31/32) or PlayerShareInfo
    // ("/sh", idx 53/54); the GM server's reply is printed on the console.
    public class ConsoleTests : LoggedInGame
    {
        private readonly List<string> _printed = new List<string>();
        private readonly List<rpc.Rpc> _requests = new List<rpc.Rpc>();
        private UIInput _input;

        public ConsoleTests()
        {
            Server.RequestReceived += r => { lock (_requests) _requests.Add(r); };
            // The console object of the init level, as the host builds it.
            GameObject console = Levels.ConsoleRoot();
            console.SetActive(true);
            _input = console.GetComponentInChildren<ConsoleNGUI>(true).input;
            TitanConsole.Console.OnOutput += _printed.Add;
        }

        public override void Dispose()
        {
            TitanConsole.Console.OnOutput -= _printed.Add;
            base.Dispose();
        }

        /// <summary>
        /// Setting the value and submitting stands for the player pressing enter; a handled line
        /// clears the input.
        /// </summary>
        private void Type(string line)
        {
            _input.value = line;
            _input.Submit();
        }

        private List<rpc.Rpc> Requests(uint index)
        {
            // Copies the list under the same lock that guards it while requests keep arriving.
            lock (_requests) return _requests.Where(r => r.index == index).ToList();
        }

        [Fact]
        public void GmCommandsReachTheServerAndItsReplyIsPrintedAndProfilesAreLookedUp()
        {
            // The mail command makes the server create one mail of item 3001, amount 2, and reply
            // with its uid, printed in white.
            Type("/ mail 3001 2");
            Until(() => _printed.Any(l => l.StartsWith("[FFFFFF]mail ")), "the GM reply");
            global::Server.ServerMail mail = Assert.Single(ServerPlayer.Mails);
            Assert.Equal(new uint[] { 3001, 2 }, new[] { mail.ItemId, mail.Amount });
            Assert.Contains("[FFFFFF]mail " + mail.Uid + " sent[-]", _printed);
            Assert.Equal(string.Empty, _input.value);

            // Both /sh lines print executed at once and each sends one index-53 request: a sends 1
            // with the account, u sends 3 with the uid.
            Type("/sh a A0000002");
            Type("/sh u 1");
            Assert.Equal(2, _printed.Count(l => l == "executed"));
            Until(() => Requests(53).Count == 2, "the profile requests");
            Assert.Equal(new[] { "1 A0000002", "3 1" }, Requests(53).Select(r =>
                r.uint32[0].args[0] + " " + Encoding.ASCII.GetString(r.@string[0].args[0])));
        }

        [Fact]
        public void RefusedOrIncompleteCommandsPrintWhyAndOnlyGmLinesGoOut()
        {
            // Only the fly line reaches the server; the bare slash, /sh without arguments, /sh x
            // and plain text are handled on the client and print why.
            Type("/ fly");
            Until(() => _printed.Contains("[FF0000]unknown command 'fly'[-]"), "the GM refusal");
            Type("/");
            Type("/sh");
            Type("/sh x");
            Type("hello");
            Assert.Contains("usage: /sh [ a | u ] ...", _printed);
            Assert.Contains("unknown command 'x'", _printed);
            Assert.Contains(_printed, l => l.Contains("Command not found"));
            EngineHost.RunUntil(() => false, 0.5f);
            Assert.Single(Requests(31));
            Assert.Empty(Requests(53));
        }

        [Fact]
        public void ProfilesAreDecodedAndAnUnknownPlayerIsNotFound()
        {
            ServerPlayer.Name = "Ann";
            ServerPlayer.Level = 7;
            ServerPlayer.BasicAttrs[0] = 30;
            PlayerShareInfo shareInfo = Player.Instance.PlayerShareInfo;

            // Three lookups run at once: the unknown account comes back RPC_NOT_FOUND with no
            // data, and the lookups by account and by uid decode the same profile.
            ShareInfoReq byAcc = shareInfo.SendFindByAccReq(ServerPlayer.Acc);
            ShareInfoReq byUid = shareInfo.SendFindByUidReq(ServerPlayer.Uid);
            ShareInfoReq nobody = shareInfo.SendFindByAccReq("A9999999");
            Until(() => byAcc.IsDone && byUid.IsDone && nobody.IsDone, "the profiles");

            Assert.Null(byAcc.Error);
            Assert.Equal("Ann", byAcc.data.Name);
            Assert.Equal(7, byAcc.data.CommonInfo.level);
            // The server's first basic attribute shows up in the profile at index 1.
            Assert.Equal(30, byAcc.data.Attribute[1]);
            Assert.Empty(byAcc.data.Backpack);
            Assert.Equal(byAcc.data.ToString(), byUid.data.ToString());
            Assert.Equal(ShareInfoRpcExceptionNo.RPC_NOT_FOUND, nobody.Error.No);
            Assert.Null(nobody.data);
        }
    }
}
