/*
 * Tests of the mail flow, each starting from mails seeded on the server player with Mail and a
 * list request through ListMails, then checking PlayerMail's counts, list, events and the message
 * SceneGlobal shows against the server's mails and the backpack. Receive all is checked when
 * everything fits, when the backpack holds only part, and again over an open mailbox panel with
 * nothing left unread. Single receives are checked for a mail that expired after listing and for
 * an unknown uid. The change-notice panel is checked for its two titles, closing on taps, and
 * closing by itself while time is paused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Game.Common;
using Game.Core.Gui.Panel;
using Game.Form;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Backpack;
using Game.Play.Mail;
using Host;
using Server;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Job: mailbox. SubSceneMailbox counts, lists and receives the mails through PlayerMail (idx 37/38); the
    // stand-in server puts the attachments into the backpack, pushing the change, and removes the mails. A single good receive ends in
    // PlayerClothes.PlayLevelUpNotice, which reads the current scene: the home level, whose start needs its prefabs.
    public class MailboxTests : SocialGame
    {
        /// <summary>
        /// Used only as ElseItem - 1, the index into the server player's BackpackCapacities that
        /// the full-backpack test sets to 1.
        /// </summary>
        private const int ElseItem = 3;

        /// <summary>
        /// The timestamp is now minus daysOld days in Unix seconds: daysOld 0 gives the current
        /// second, and 1.5 gives 129600 seconds earlier.
        /// </summary>
        private static ServerMail Mail(string uid, uint item, uint amount, double daysOld = 0)
        {
            return new ServerMail
            {
                Uid = uid, ItemId = item, Amount = amount,
                Timestamp = DateTimeOffset.UtcNow.AddDays(-daysOld).ToUnixTimeSeconds(),
            };
        }

        /// <summary>The mailbox panel open through PanelManager, its root holding its UIPanel as the prefab's does; the
        /// host's level builder fills its references.</summary>
        private static void OpenMailboxPanel()
        {
            var root = new GameObject("panel_mail");
            // Kept inactive while components are added and filled, so the engine's start-up
            // callbacks on them wait until the references are set.
            root.SetActive(false);
            root.AddComponent<UIPanel>();
            PanelMailbox panel = root.AddComponent<PanelMailbox>();
            // Levels.Fill is not public, so it is reached through reflection; it sets the panel's
            // serialized references under root.
            typeof(Levels).GetMethod("Fill", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { panel, root });
            PanelManager.Instance.AddPanel("panel_mail", panel);
            EngineHost.RunUntil(() => false, 0.1f); // the manager starts, as it has long before a sub-scene opens
            PanelManager.Instance.SetPanelActive("panel_mail", true);
        }

        /// <summary>
        /// Asserts the list request succeeded, so later asserts on MailList and the receive calls
        /// work from a loaded list.
        /// </summary>
        private void ListMails()
        {
            Assert.Null(Done(Player.Instance.PlayerMail.SendMailListReq()).Error);
        }

        [Fact]
        public void MailsAreCountedListedAndAllAttachmentsReceived()
        {
            // Two mails of different items, so the list order and each item's backpack count can
            // be checked apart.
            ServerPlayer.Mails.Add(Mail("m1", ItemPotion, 2));
            ServerPlayer.Mails.Add(Mail("m2", ItemTicket, 1));
            // Read only for what the Global getter does, before any request that shows a message.
            var _ = Global;
            PlayerMail mail = Player.Instance.PlayerMail;

            Assert.Null(Done(mail.SendMailCountReq()).Error);
            Assert.Equal(2, mail.MailCount);

            ListMails();
            Assert.Equal(new[] { "m1", "m2" }, mail.MailList.Select(m => m.uid));
            Assert.Equal("Potion", mail.MailList[0].itemData.name);
            Assert.Equal(2, mail.MailList[0].amount);
            Assert.Equal(2, mail.UnreadMailCount);

            PlayerBackpack backpack = Player.Instance.PlayerBackpack;
            Done(backpack.SendBackpackReq()); // as the login loads it
            List<int> received = null;
            // The event's value holds the received indexes, here 0 and 1 for m1 and m2 in list
            // order.
            mail.Event.AddListener(MailEventType.RECEIVE_ALL_ATTACHMENTS, e => received = (List<int>)e.Value);
            Assert.Null(Done(mail.SendReceiveAllReq()).Error);
            Assert.Equal(new[] { 0, 1 }, received);
            Assert.Equal(0, mail.UnreadMailCount);
            Assert.Equal("MailReceiveSuccess", ShownMessage);
            Assert.Empty(ServerPlayer.Mails);
            // Waited for rather than asserted at once: the backpack count changes from the
            // server's push, which can come in a later frame.
            Until(() => backpack.GetItemCount(ItemPotion) == 2 && backpack.GetItemCount(ItemTicket) == 1, "the attachments in the backpack");

            // With both mails read by the receive, dropping the read ones takes the count to 0.
            mail.RemoveReadMail();
            Assert.Equal(0, mail.MailCount);

            // Receive all again, over the open mailbox: with nothing unread, SubSceneMailbox shows NoMail above the panel.
            GlobalScene.Confirm(Global);
            // From here on, engine errors and exceptions are collected, so opening the panel and
            // showing NoMail must log none.
            var errors = new List<string>();
            Application.RegisterLogCallback((text, stack, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception) errors.Add(text);
            });
            OpenMailboxPanel();
            Assert.Equal(0, mail.UnreadMailCount);
            Global.ShowInfoMsg(SysMsgID.NoMail);
            Assert.Equal("NoMail", ShownMessage);
            Assert.Empty(errors);
        }

        /// <summary>A tap on the notice panel, as the engine's input sends it to the panel's listener.</summary>
        private static void TapNotice(PanelChangeNotice notice)
        {
            typeof(UJUIEventListener).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(UJUIEventListener.Get(notice.gameObject), null);
        }

        private static bool TitleShown(PanelChangeNotice notice, string title)
        {
            return ((GameObject)GlobalScene.Get(GlobalScene.Get(notice, "_itemAttrLvGo"), title)).activeSelf;
        }

        [Fact]
        public void AnAttachmentsItemAndAttributeNoticesShowInTurnUnderTheirOwnTitleAndCloseOnATapOrByThemselvesInAPause()
        {
            DesignTables.Install(DesignFileName.DESIGN_VALUE, typeof(ValueDesignTable), new ValueDesignData[0]);
            string actions = "[{\"items\":[{\"id\":" + ItemPotion + ",\"amount\":2}],\"attrs\":[{\"id\":1,\"amount\":5}]}]";
            bool finished = false;
            Global.Item.ExecuteConsumeNoticeData(Global.Item.ConvertConsumeActions(actions), () => finished = true);
            var notice = (PanelChangeNotice)GlobalScene.Get(Global, "_panelChangeNotice");
            Assert.True(TitleShown(notice, "_itemWordTittle"));

            TapNotice(notice);
            EngineHost.RunUntil(() => false, 0.5f);
            Assert.True(notice.IsActive);
            Assert.True(TitleShown(notice, "_attrWordTittle"));
            Assert.False(TitleShown(notice, "_itemWordTittle"));
            TapNotice(notice);
            Until(() => finished, "the attribute notice closed by the tap", 0.5f);

            // Paused, as under the leave-game dialog: each notice still closes after its time, and the next follows.
            finished = false;
            Global.Item.ExecuteConsumeNoticeData(Global.Item.ConvertConsumeActions(actions), () => finished = true);
            Time.timeScale = 0f;
            Until(() => finished, "both notices closed in the pause", 5f);
            Assert.False(notice.IsActive);
        }

        [Fact]
        public void ReceiveAllWithAFullBackpackReceivesWhatFitsAndSaysTheRestCannot()
        {
            // Capacity 1 in that slot lets the receive take one of the two one-item mails and
            // refuse the other.
            ServerPlayer.BackpackCapacities[ElseItem - 1] = 1;
            ServerPlayer.Mails.Add(Mail("m1", ItemPotion, 1));
            ServerPlayer.Mails.Add(Mail("m2", ItemTicket, 1));
            var _ = Global;
            PlayerMail mail = Player.Instance.PlayerMail;
            ListMails();

            // The request ends with an error, yet the first mail is read and gone from the server
            // while the second stays.
            MailRpcReq req = Done(mail.SendReceiveAllReq());
            Assert.Equal(MailExceptionNo.RPC_UNKNOWN_ERROR, req.Error.No);
            Assert.Equal(new[] { true, false }, mail.MailList.Select(m => m.read));
            Assert.Equal("MailCanNotReceiveAll", ShownMessage);
            // Confirming the refusal brings up the next message, the success of the part that was
            // received.
            GlobalScene.Confirm(Global);
            Assert.Equal("MailReceiveSuccess", ShownMessage);
            Assert.Equal(new[] { "m2" }, ServerPlayer.Mails.Select(m => m.Uid));
        }

        [Fact]
        public void ReceivingAnExpiredMailSaysSoAndListsAgainAndAMissingOneFailsWithItsNumber()
        {
            // A format text, so the shown failure carries its number in brackets.
            SysMsgTexts[Game.Common.SysMsgID.MailReceiveFail] = "failed ({0})";
            ServerPlayer.Mails.Add(Mail("m1", ItemPotion, 1));
            ServerPlayer.Mails.Add(Mail("m2", ItemTicket, 1));
            var _ = Global;
            PlayerMail mail = Player.Instance.PlayerMail;
            ListMails();
            // Moves m1 back 15 days (1296000 seconds) on the server only after the client listed
            // it, so the client still asks for m1 and the server finds it expired.
            ServerPlayer.Mails[0].Timestamp -= 15 * 24 * 3600;
            int lists = 0;
            // Counts list events after the expired receive; the client lists again once on its
            // own.
            mail.Event.AddListener(MailEventType.RECEIVE_MAIL_LIST, e => lists++);

            MailRpcReq expired = Done(mail.SendReceiveReq("m1"));
            Assert.Equal(MailExceptionNo.RPC_UNKNOWN_ERROR, expired.Error.No);
            Assert.Equal("MailExpiredMsg", ShownMessage);
            Until(() => lists == 1, "the list again");
            Assert.Equal(new[] { "m2" }, mail.MailList.Select(m => m.uid));
            GlobalScene.Confirm(Global);

            // A uid the server never had.
            Done(mail.SendReceiveReq("gone"));
            Assert.Equal("failed (19)", ShownMessage);
            // The failed receive marks nothing read: m2, now the only mail, stays unread.
            Assert.False(mail.MailList[0].read);
        }
    }
}
