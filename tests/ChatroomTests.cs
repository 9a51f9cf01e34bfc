/*
 * Tests PlayerChannel and PlayerChat against the server fixture: channel counts, changes and their
 * refusals, the count throttle, a timed-out change, chat refusals and the cap on kept history.
 * Each test sends a request and waits on IsDone or on an event. Refusals are read from the message
 * the global scene shows and dismissed with Confirm before the next one. Chat batches built by
 * ChatPush are pushed with index 12 and reach PlayerChat like the server's own chat replies.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Game.Chatroom;
using Game.Play;
using Game.Play.Channel;
using Game.Play.Chat;
using Xunit;

namespace Tests
{
    // Job: chatroom. ChatroomCtrl counts the channels, changes channel and sends chat through PlayerChannel
    // (idx 9/10) and PlayerChat (idx 11/12, bytes); the stand-in server answers and delivers the chat.
    public class ChatroomTests : SocialGame
    {
        /// <summary>
        /// Packs the command, one error number and one UTF-8 JSON batch; errno 0 delivers the
        /// batch, while 0xFF shows as CooldownNotOver below.
        /// </summary>
        private static rpc.Rpc ChatPush(uint errno, string json)
        {
            var r = new rpc.Rpc { index = 12 };
            SolbeNix.RpcUtil.push_uint32(r, (uint)ChatRpcCmd.ReceiveChat);
            SolbeNix.RpcUtil.push_uint32_array(r, new List<uint> { errno });
            SolbeNix.RpcUtil.push_bytes_array(r, new List<byte[]> { Encoding.UTF8.GetBytes(json) });
            return r;
        }

        [Fact]
        public void ChannelsAreCountedAndChangedAndChatSentIsReceived()
        {
            ServerPlayer.Name = "Ann";
            ServerPlayer.CharId = CharacterId;
            ServerPlayer.ChannelOthers[2] = 12;
            var _ = Global;
            PlayerChannel channel = Player.Instance.PlayerChannel;

            var count = (ChannelCntReq)channel.SendCntReq();
            Until(() => count.IsDone, "channel count");
            Assert.Null(count.Error);
            // Channel 1 holds only the player, channel 2 the 12 others set above and channel 3
            // none.
            Assert.Equal(new Dictionary<int, int> { { 1, 1 }, { 2, 12 }, { 3, 0 } }, count.cnt);

            bool changed = false;
            channel.Event.AddListener(PlayerChannelEvent.CHANGE, e => changed = true);
            ChannelReq change = channel.SendChangeReq(2);
            // The request finishing and the CHANGE event are separate signals, so the wait needs
            // both.
            Until(() => change.IsDone && changed, "channel change");
            Assert.Null(change.Error);
            Assert.Equal(2, channel.ChannelNo);

            List<ChatMessage> received = null;
            Player.Instance.PlayerChat.Event.AddListener(ChatEventType.NEW_CHAT_MESSAGE, e => received = (List<ChatMessage>)e.Value);
            Player.Instance.PlayerChat.SendChat("Grüß dich");
            Until(() => received != null, "chat message");
            // The non-ASCII text comes back intact, with the server's name and the icon of
            // CharacterId, and is kept in the history.
            ChatMessage message = Assert.Single(received);
            Assert.Equal("Grüß dich", message.message);
            Assert.Equal("Ann", message.name);
            Assert.Equal(CharacterIcon, message.iconID);
            Assert.Equal(received, Player.Instance.PlayerChat.messages);
        }

        [Fact]
        public void RefusedChannelChangesShowTheSwitchFailureWithTheirError()
        {
            ServerPlayer.ChannelOthers[3] = 50;
            var _ = Global;
            PlayerChannel channel = Player.Instance.PlayerChannel;
            // Returns 0 on success; otherwise checks the switch failure message, dismisses it and
            // returns the error number.
            int Change(int chno)
            {
                ChannelReq req = channel.SendChangeReq(chno);
                Until(() => req.IsDone, "channel change " + chno);
                if (req.Error == null)
                {
                    return 0;
                }
                Assert.Equal("ChannelSwitchFailed", ShownMessage);
                GlobalScene.Confirm(Global);
                return req.Error.No;
            }

            var results = new List<int>();
            foreach (int chno in new[] { 1, 9, 3, 2 })
            {
                // Clearing the request times lifts the cooldown, so only the last change, made
                // straight after the change to 2, runs into it.
                ServerPlayer.ChannelRequestTimes.Clear();
                results.Add(Change(chno));
            }
            results.Add(Change(1));
            // Same channel 0x22 and no such channel 0x01 are unknown errors; a full channel can't be entered;
            // a change right after another is refused until the cooldown is over.
            Assert.Equal(new[] { 33, 33, 49, 0, 32 }, results);
            Assert.Equal(2, channel.ChannelNo);
        }

        [Fact]
        public void CountsWithinTwoSecondsOfTheLastAreNotSent()
        {
            PlayerChannel channel = Player.Instance.PlayerChannel;
            int sent = 0;
            Server.RequestReceived += r => { if (r.index == 9) sent++; };
            ChannelReq first = channel.SendCntReq();
            // A second count within two seconds returns null and sends nothing, both while the
            // first is pending and after it is done.
            Assert.Null(channel.SendCntReq());
            Until(() => first.IsDone, "channel count");
            Assert.Null(channel.SendCntReq());
            Assert.Equal(1, sent);
        }

        [Fact]
        public void AChannelChangeThatTimedOutIsNotHandedOutAgain()
        {
            PlayerChannel channel = Player.Instance.PlayerChannel;
            // With the server stopped, the change can only end by reaching its deadline.
            Server.Stop();
            ChannelReq first = channel.SendChangeReq(2);
            Until(() => first.IsDone, "the deadline");
            Assert.True(first.TimeOut);
            // A fresh request is handed out rather than the timed-out one.
            Assert.NotSame(first, channel.SendChangeReq(2));
        }

        [Fact]
        public void ChatRefusalsShowTheirMessageAndAddNoChat()
        {
            var _ = Global;
            bool added = false;
            Player.Instance.PlayerChat.Event.AddListener(ChatEventType.NEW_CHAT_MESSAGE, e => added = true);

            // One character over the server's limit is refused with ChatExceedMaxLength.
            Player.Instance.PlayerChat.SendChat(new string('x', global::Server.PlayerModules.ChatMaxLength + 1));
            Until(() => ShownMessage != null, "refusal");
            Assert.Equal("ChatExceedMaxLength", ShownMessage);
            GlobalScene.Confirm(Global);

            Server.Push(ChatPush(0xFF, "[]"));
            Until(() => ShownMessage != null, "cooldown");
            Assert.Equal("CooldownNotOver", ShownMessage);
            Assert.False(added);
            Assert.Empty(Player.Instance.PlayerChat.messages);
        }

        [Fact]
        public void OnlyTheNewestHundredChatsAreKeptAndAnUnknownCharacterHasNoIcon()
        {
            var _ = Global;
            // Builds 103 messages, m1 to m103; only the last names character 99, so it gets no
            // icon.
            string batch = "[" + string.Join(",", Enumerable.Range(1, 103).Select(i =>
                "{\"1\":1,\"2\":" + (i == 103 ? 99 : CharacterId) + ",\"3\":\"n\",\"4\":\"a\",\"5\":\"m" + i + "\",\"6\":" + i + "}")) + "]";
            List<ChatMessage> received = null;
            Player.Instance.PlayerChat.Event.AddListener(ChatEventType.NEW_CHAT_MESSAGE, e => received = (List<ChatMessage>)e.Value);
            Server.Push(ChatPush(0, batch));
            Until(() => received != null, "chat batch");

            Assert.Equal(103, received.Count);
            List<ChatMessage> kept = Player.Instance.PlayerChat.messages;
            // History keeps the newest 100 of 103: the first three drop, so it starts at m4 and
            // ends with the message from character 99, icon 0.
            Assert.Equal(100, kept.Count);
            Assert.Equal("m4", kept[0].message);
            Assert.Equal(CharacterIcon, kept[0].iconID);
            Assert.Equal(0, kept[99].iconID);
        }
    }
}
