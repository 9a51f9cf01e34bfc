// Stand-in for the game's server: the Friend module (index 29), the other players, friends, invites both ways and the assist friend.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Server
{
    /// <summary>Another player known to the server, as the friend lists show one.</summary>
    public sealed class OtherPlayer
    {
        public string Acc;
        public string Name;
        public uint Lv = 1;
        public uint Character = 1;
        public uint Clothes = 1;
        /// <summary>The battle aid it lends to a battle of the player it assists, 0 for none.</summary>
        public uint BattleAid;
    }

    public sealed partial class PlayerState
    {
        /// <summary>The most friends a player may have (the client's FriendDefine.MaxFriend).</summary>
        public const int MaxFriends = 30;

        /// <summary>This player's account, as others search for it.</summary>
        public string Acc = "A0000001";
        /// <summary>The other players by account.</summary>
        public Dictionary<string, OtherPlayer> OtherPlayers = new Dictionary<string, OtherPlayer>
        {
            { "A0000002", new OtherPlayer { Acc = "A0000002", Name = "Player 2" } },
            { "A0000003", new OtherPlayer { Acc = "A0000003", Name = "Player 3" } },
        };
        public List<string> Friends = new List<string>();
        /// <summary>Accounts that invited this player and wait for an answer.</summary>
        public List<string> Invites = new List<string>();
        /// <summary>Accounts this player invited, waiting on their side.</summary>
        public List<string> InvitesSent = new List<string>();
        /// <summary>The friend or stranger chosen to assist, null for none, and whether its points were given.</summary>
        public string AssistAcc;
        public bool AssistRewarded;
        public bool InviteNotice;
    }

    public static partial class PlayerModules
    {
        private const uint FriendPointsFriend = 10;
        private const uint FriendPointsStranger = 5;
        /// <summary>CurrencyType of the friendship points.</summary>
        private const uint CurrencyTypeFPoint = 3;

        private const uint FriendNotExist = 0x04;
        private const uint FriendSelfOverflow = 0x05;
        private const uint FriendFindTargetNotExist = 0x0A;
        private const uint FriendInviteSelf = 0x0B;
        private const uint FriendAlreadyIsFriend = 0x0C;

        /// <summary>Friend HasInvite 0x12: acc invites this player; returns the push that tells the client.</summary>
        public static rpc.Rpc InviteFrom(PlayerState p, string acc)
        {
            if (!p.Invites.Contains(acc))
            {
                p.Invites.Add(acc);
            }
            p.InviteNotice = true;
            return new rpc.Rpc { index = 30 }.U32(0x12).U64(0).U32(Success).Bytes();
        }

        // Friend: replies are [cmd] [id] [errno, result] [UTF-8 strings]. InviteReq 0x01 [acc] -> 0x02; RejectReq 0x03 /
        // AcceptReq 0x05 / RemoveReq 0x07 [acc] -> 0x04 / 0x06 / 0x08 [acc]; AssistListReq 0x09 -> 0x0A [{acc: assist}];
        // FriendListReq 0x0B / InviteListReq 0x0D -> 0x0C / 0x0E [{n: friend}, "[]" for none]; SearchReq 0x0F [acc] ->
        // 0x10 [friend]; SetAssistReq 0x13 [acc] -> 0x14; LoginSetAssistReq 0x15 -> 0x16 [assist, "[]" for none];
        // DisableInviteNotice 0x18 gets no reply; LoginGetAssistRewardReq 0x19 -> 0x1A [errno, result, points]: the chosen
        // assist's friendship points, given once for each assist chosen.
        private static rpc.Rpc Friend(PlayerState p, Request req)
        {
            string acc = req.Strings.Count > 0 ? Encoding.UTF8.GetString(req.Strings[0]) : null;
            switch (req.Cmd)
            {
                case 0x01:
                    return FriendReply(req, 0x02, Invite(p, acc));
                case 0x03:
                    return FriendReply(req, 0x04, p.Invites.Remove(acc) ? Success : FriendNotExist, acc);
                case 0x05:
                {
                    uint result = !p.Invites.Contains(acc) ? FriendNotExist
                        : p.Friends.Count >= PlayerState.MaxFriends ? FriendSelfOverflow : Success;
                    if (result == Success)
                    {
                        p.Invites.Remove(acc);
                        p.Friends.Add(acc);
                    }
                    return FriendReply(req, 0x06, result, acc);
                }
                case 0x07:
                    return FriendReply(req, 0x08, p.Friends.Remove(acc) ? Success : FriendNotExist, acc);
                case 0x09:
                    return Reply(req, 0x0A).U32(Success).Bytes(Encoding.UTF8.GetBytes(
                        "{" + string.Join(",", p.OtherPlayers.Keys.Select(a => string.Format("\"{0}\":{1}", a, AssistJson(p, a)))) + "}"));
                case 0x0B:
                case 0x0D:
                {
                    List<string> accs = req.Cmd == 0x0B ? p.Friends : p.Invites;
                    string list = accs.Count == 0 ? "[]"
                        : "{" + string.Join(",", accs.Select((a, i) => string.Format("\"{0}\":{1}", i + 1, FriendJson(p.OtherPlayers[a])))) + "}";
                    return Reply(req, req.Cmd + 1).U32(Success).Bytes(Encoding.UTF8.GetBytes(list));
                }
                case 0x0F:
                    return p.OtherPlayers.ContainsKey(acc)
                        ? FriendReply(req, 0x10, Success, FriendJson(p.OtherPlayers[acc]))
                        : FriendReply(req, 0x10, FriendFindTargetNotExist);
                case 0x13:
                    if (!p.OtherPlayers.ContainsKey(acc))
                    {
                        return FriendReply(req, 0x14, FriendFindTargetNotExist);
                    }
                    p.AssistAcc = acc;
                    p.AssistRewarded = false;
                    return FriendReply(req, 0x14, Success);
                case 0x15:
                    return Reply(req, 0x16).U32(Success).Bytes(Encoding.UTF8.GetBytes(p.AssistAcc == null ? "[]" : AssistJson(p, p.AssistAcc)));
                case 0x18:
                    p.InviteNotice = false;
                    return null;
                case 0x19:
                {
                    uint points = p.AssistAcc == null || p.AssistRewarded ? 0 : AssistPoints(p, p.AssistAcc);
                    if (points > 0)
                    {
                        p.AssistRewarded = true;
                        p.Deposit(CurrencyTypeFPoint, points);
                    }
                    return Reply(req, 0x1A).U32(Success, Success, points).Bytes();
                }
                default:
                    return null;
            }
        }

        private static uint Invite(PlayerState p, string acc)
        {
            if (acc == p.Acc)
            {
                return FriendInviteSelf;
            }
            if (!p.OtherPlayers.ContainsKey(acc))
            {
                return FriendFindTargetNotExist;
            }
            if (p.Friends.Contains(acc))
            {
                return FriendAlreadyIsFriend;
            }
            if (p.Friends.Count >= PlayerState.MaxFriends)
            {
                return FriendSelfOverflow;
            }
            if (!p.InvitesSent.Contains(acc))
            {
                p.InvitesSent.Add(acc);
            }
            return Success;
        }

        private static rpc.Rpc FriendReply(Request req, uint cmd, uint result, params string[] strings)
        {
            return Reply(req, cmd).U32(Success, result).Bytes(strings.Select(s => Encoding.UTF8.GetBytes(s)).ToArray());
        }

        private static string FriendJson(OtherPlayer o)
        {
            return string.Format("{{\"acc\":\"{0}\",\"name\":\"{1}\",\"lv\":{2},\"battle_aids\":0,\"score\":0,\"ending\":0,\"character\":{3},\"last_login_time\":0}}",
                o.Acc, o.Name, o.Lv, o.Character);
        }

        private static string AssistJson(PlayerState p, string acc)
        {
            OtherPlayer o = p.OtherPlayers[acc];
            return string.Format("{{\"acc\":\"{0}\",\"name\":\"{1}\",\"lv\":{2},\"character\":{3},\"clothes\":{4},\"battle_aid\":{5},\"friendship_point\":{6},\"design_id\":0,\"invited\":{7},\"npc\":false}}",
                o.Acc, o.Name, o.Lv, o.Character, o.Clothes, o.BattleAid, AssistPoints(p, acc), p.InvitesSent.Contains(acc) ? "true" : "false");
        }

        /// <summary>Friendship points for an assist: more from a friend than from a stranger.</summary>
        private static uint AssistPoints(PlayerState p, string acc)
        {
            return p.Friends.Contains(acc) ? FriendPointsFriend : FriendPointsStranger;
        }

        /// <summary>The battle aid the chosen assist lends to a battle, 0 for none.</summary>
        private static uint AssistBattleAid(PlayerState p)
        {
            return p.AssistAcc != null ? p.OtherPlayers[p.AssistAcc].BattleAid : 0;
        }
    }
}
