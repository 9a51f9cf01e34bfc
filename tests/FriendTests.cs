/*
 * Drives friend requests through one pattern. The constructor records every FriendEvent type in a
 * span of ids, and Answer waits for the event a request raises before clearing the record, so each
 * call sees only its own events. Tests seed ServerPlayer's invites, friends and other players
 * directly. They then compare the errno and ids the events carry with the lists held by the client
 * and the server.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Backpack;
using Game.Common;
using Game.Core.Scene;
using Game.Play;
using Game.Play.Attrs;
using Game.Play.Currency;
using Game.Play.Friend;
using Game.Play.ShareInfo;
using Xunit;

namespace Tests
{
    // Job: friends; PlayerFriend's requests, as the friend panel sends them, to the stand-in's Friend module:
    // search and invite another player, take an invite from one, accept, reject, remove, and the lists; a player's
    // profile opens in ShareInfoCtrl (PlayerShareInfo, idx 53/54).
    public class FriendTests : LoggedInGame
    {
        /// <summary>
        /// Accounts of other players the server knows; the tests read their names back as "Player
        /// 2" and "Player 3".
        /// </summary>
        const string Two = "A0000002";
        const string Three = "A0000003";

        readonly PlayerFriend _friend;
        /// <summary>
        /// Holds (event type, event) pairs in arrival order; Answer clears it after each call.
        /// </summary>
        readonly List<KeyValuePair<int, FriendEvent>> _events;

        public FriendTests()
        {
            _friend = Player.Instance.PlayerFriend;
            // Enumerable.Range takes a start and a count, hence the +1 to include
            // SYSTEM_MENU_NOTICE: a span of ids 0 to 9 would give a count of 10.
            _events = Record(_friend.Event, Enumerable.Range(FriendEventType.GET_FRIEND_LIST,
                FriendEventType.SYSTEM_MENU_NOTICE - FriendEventType.GET_FRIEND_LIST + 1).ToArray());
        }

        /// <summary>
        /// Waits for the event first and then for the request. A refusal shows up as the event's
        /// _errno while the request's Error stays null. Answer returns the last matching event,
        /// then clears the record so a later wait can't match this call's event.
        /// </summary>
        FriendEvent Answer(FriendRpcReq req, int eventType)
        {
            Until(() => _events.Any(e => e.Key == eventType), "friend event " + eventType);
            Done(req, "the friend request");
            Assert.Null(req.Error);
            FriendEvent answer = _events.Last(e => e.Key == eventType).Value;
            _events.Clear();
            return answer;
        }

        [Fact]
        public void FriendInviteAndAccept()
        {
            // The invite goes to the account the search returned, and the server records it in
            // InvitesSent.
            FriendEvent found = Answer(_friend.SendSearchReq(Two), FriendEventType.SEARCH_DONE);
            Assert.Equal(FriendErrno.Success, found._errno);
            Assert.Equal("Player 2", found._friendStruct.name);
            Assert.Equal(FriendErrno.Success, Answer(_friend.SendInivteReq(found._friendStruct.acc), FriendEventType.INVITE_DONE)._errno);
            Assert.Equal(new[] { Two }, ServerPlayer.InvitesSent);

            // An invite pushed from Three only raises HasInviteFl; the client gets the list itself
            // from GetInviteList.
            Server.Push(global::Server.PlayerModules.InviteFrom(ServerPlayer, Three));
            Until(() => _friend.HasInviteFl, "the invite notice");
            Answer(_friend.SendGetInviteListReq(), FriendEventType.GET_INVITE_LIST);
            Assert.Equal(new[] { Three }, _friend.InviteListIds);

            // Accepting takes Three out of the invite list and counts it in TotalFriends, while
            // the friend list's entries need a fresh GetFriendList.
            FriendEvent accepted = Answer(_friend.SendInviteAcceptReq(Three), FriendEventType.ACCEPT_DONE);
            Assert.Equal(FriendErrno.Success, accepted._errno);
            Assert.Equal(Three, accepted._friendID);
            Assert.Empty(_friend.InviteList);
            Assert.Equal(1, _friend.TotalFriends);

            Answer(_friend.SendGetFriendListReq(), FriendEventType.GET_FRIEND_LIST);
            Assert.Equal(new[] { Three }, _friend.FriendListIds);
            Assert.Equal("Player 3", _friend.FriendList[Three].name);
        }

        [Fact]
        public void ARejectedInviteAndARemovedFriendLeaveTheirLists()
        {
            // Seeded on the server, then fetched so the client holds both lists before they
            // change.
            ServerPlayer.Invites.Add(Two);
            ServerPlayer.Friends.Add(Three);
            Answer(_friend.SendGetInviteListReq(), FriendEventType.GET_INVITE_LIST);
            Answer(_friend.SendGetFriendListReq(), FriendEventType.GET_FRIEND_LIST);

            FriendEvent rejected = Answer(_friend.SendInviteRejectReq(Two), FriendEventType.REJECT_DONE);
            Assert.Equal(FriendErrno.Success, rejected._errno);
            Assert.Empty(_friend.InviteListIds);
            FriendEvent removed = Answer(_friend.SendRemoveFriendReq(Three), FriendEventType.REMOVE_DONE);
            Assert.Equal(Three, removed._friendID);
            Assert.Empty(_friend.FriendList);
            Assert.Empty(ServerPlayer.Invites);
            Assert.Empty(ServerPlayer.Friends);

            // Repeating each call gives FriendNotExist; the removal's event then carries a null
            // _friendID while the rejection's still carries the account.
            FriendEvent again = Answer(_friend.SendRemoveFriendReq(Three), FriendEventType.REMOVE_DONE);
            Assert.Equal(FriendErrno.FriendNotExist, again._errno);
            Assert.Null(again._friendID);
            FriendEvent unknown = Answer(_friend.SendInviteRejectReq(Two), FriendEventType.REJECT_DONE);
            Assert.Equal(FriendErrno.FriendNotExist, unknown._errno);
            Assert.Equal(Two, unknown._friendID);
        }

        [Fact]
        public void SelfStrangersFriendsAndAFullListAreRefusedWithTheirErrno()
        {
            // An unknown account, the player's own account and an account already a friend are
            // each refused with their own errno.
            Assert.Equal(FriendErrno.FindTargetNotExist, Answer(_friend.SendSearchReq("A9999999"), FriendEventType.SEARCH_DONE)._errno);
            Assert.Equal(FriendErrno.InviteSelf, Answer(_friend.SendInivteReq(ServerPlayer.Acc), FriendEventType.INVITE_DONE)._errno);
            Assert.Equal(FriendErrno.FindTargetNotExist, Answer(_friend.SendInivteReq("A9999999"), FriendEventType.INVITE_DONE)._errno);
            ServerPlayer.Friends.Add(Two);
            Assert.Equal(FriendErrno.AlreadyIsFriend, Answer(_friend.SendInivteReq(Two), FriendEventType.INVITE_DONE)._errno);

            // With Two already a friend, i starts at 1, so accounts B0000001 onward are added
            // until Friends holds MaxFriend. Each is also registered as an other player.
            for (int i = ServerPlayer.Friends.Count; i < FriendDefine.MaxFriend; i++)
            {
                string acc = string.Format("B{0:D7}", i);
                ServerPlayer.OtherPlayers[acc] = new global::Server.OtherPlayer { Acc = acc, Name = acc };
                ServerPlayer.Friends.Add(acc);
            }
            // At the cap, inviting Three and accepting Three's invite both fail with SelfOverflow,
            // and the server's sent and received invites stay unchanged.
            ServerPlayer.Invites.Add(Three);
            Assert.Equal(FriendErrno.SelfOverflow, Answer(_friend.SendInivteReq(Three), FriendEventType.INVITE_DONE)._errno);
            Assert.Equal(FriendErrno.SelfOverflow, Answer(_friend.SendInviteAcceptReq(Three), FriendEventType.ACCEPT_DONE)._errno);
            Assert.Empty(ServerPlayer.InvitesSent);
            Assert.Equal(new[] { Three }, ServerPlayer.Invites);
        }

        [Fact]
        public void TheAssistListPutsFriendsFirstAndTheChosenHelperComesBackAtLoginWithItsPoints()
        {
            // With Three a friend and Two a stranger, the assist list puts Three first and gives
            // each the friendship points of its kind.
            ServerPlayer.Friends.Add(Three);
            Answer(_friend.SendGetAssistListReq(), FriendEventType.GET_ASSIST_LIST);
            Assert.Equal(new[] { Three, Two }, _friend.AssistListIds);
            Assert.Equal(FriendshipPoint.Friend, _friend.AssistList[Three].friendship_point);
            Assert.Equal(FriendshipPoint.Stranger, _friend.AssistList[Two].friendship_point);

            // NowAssist is set by hand to Two's entry before the set request, and the server
            // records Two's account.
            _friend.NowAssist = _friend.AssistList[Two];
            FriendEvent set = Answer(_friend.SendSetAssistReq(Two), FriendEventType.SET_ASSIST);
            Assert.Equal(FriendErrno.Success, set._errno);
            Assert.Equal(Two, ServerPlayer.AssistAcc);

            // NowAssist is cleared so that only the login request can restore it: Two comes back,
            // with Two's character.
            _friend.NowAssist = null;
            Done(_friend.SendLoginGetAssistReq(), "the helper at login");
            Assert.Equal(Two, _friend.NowAssist.acc);
            Assert.Equal(ServerPlayer.OtherPlayers[Two].Character, (uint)_friend.GetAssistChar());
            // The template "+{0}" renders the points paid as "+5". The FPoint balance is then
            // awaited until it reaches a stranger's points, since Two is a stranger.
            SceneGlobal global = GlobalScene.Build(new Dictionary<SysMsgID, string> { { SysMsgID.LoginGetAssistReward, "+{0}" } });
            Assert.Null(Done(_friend.SendGetAssistReward(), "the helper's points").Error);
            Assert.Equal("+5", GlobalScene.ShownMessage(global));
            Until(() => Player.Instance.PlayerCurrency.Balance(CurrencyType.FPoint) == FriendshipPoint.Stranger, "the points");
        }

        [Fact]
        public void TheProfileViewerGetsTheBattleAttributesTheCountsAndTheCarriedEquipment()
        {
            // Thirteen values are copied into the server's basic attributes from index 0.
            uint[] attrs = { 50, 40, 30, 20, 10, 10, 10, 10, 10, 10, 20, 10, 0 };
            attrs.CopyTo(ServerPlayer.BasicAttrs, 0);
            // Item 501 goes into server bucket 1 at level 2 and gets a weapon row in the item
            // table.
            ServerPlayer.GiveItem(1, new global::Server.BackpackItem { Iid = 501, Lv = 2, MaxLv = 10 });
            ServerPlayer.UnlockCg(11);
            DesignTables.Items(DesignTables.Item(501, ItemType.Weapon));
            Player player = Player.Instance;
            Done(player.PlayerBackpack.SendBackpackReq()); // as the login loads it
            Done(player.PlayerAttrs.SendAttrsReq());
            // Marks the first equipment as carried in the weapon slot on the client, then sends
            // the carry to the server.
            player.PlayerBackpack.ChagneEquipmentCarry(player.PlayerBackpack.GetEquipmentList()[0], (int)ItemType.Weapon, true);
            Assert.Null(Done(player.PlayerBackpack.SendEquipmentCarryReq()).Error);

            // What ShareInfoCtrl reads of a profile opened from the friend panel: the battle attributes, the counts, the equipment.
            var battle = new[] { BattleAttrType.Attack, BattleAttrType.Precision, BattleAttrType.Dodge, BattleAttrType.Luck };
            // Two's profile shows zero for all four battle attributes, while the player's own
            // matches what PlayerAttrs holds.
            ShareInfoData other = Done(player.PlayerShareInfo.SendFindByAccReq(Two)).data;
            Assert.Equal(new[] { 0, 0, 0, 0 }, battle.Select(a => other.Attribute[(int)a]));
            ShareInfoData mine = Done(player.PlayerShareInfo.SendFindByAccReq(ServerPlayer.Acc)).data;
            Assert.Equal(battle.Select(a => player.PlayerAttrs.GetOriginalBattleAttr(a)), battle.Select(a => mine.Attribute[(int)a]));
            Assert.Equal(1, mine.Ownership);
            // The profile's weapon slot holds item 501 at the level 2 it was given.
            Assert.Equal(501, mine.Backpack[(int)ItemType.Weapon].id);
            Assert.Equal(2, mine.Backpack[(int)ItemType.Weapon].level);
        }

        [Fact]
        public void AnEmptyListClearsAHeldListAndIsSilentWhenNoneIsHeld()
        {
            // With no list held, an empty reply raises no event, so Done is used here instead of
            // Answer, which would wait for one.
            Done(_friend.SendGetFriendListReq(), "the empty friend list");
            Assert.Empty(_events);

            ServerPlayer.Friends.Add(Two);
            Answer(_friend.SendGetFriendListReq(), FriendEventType.GET_FRIEND_LIST);
            Assert.Equal(1, _friend.TotalFriends);
            // Once a list is held, an empty reply does raise GET_FRIEND_LIST and empties the list,
            // bringing the total to 0.
            ServerPlayer.Friends.Clear();
            Answer(_friend.SendGetFriendListReq(), FriendEventType.GET_FRIEND_LIST);
            Assert.Empty(_friend.FriendListIds);
            Assert.Equal(0, _friend.TotalFriends);
        }
    }
}
