/*
 * Client-side senders for server commands. Each method builds an rpc.Rpc tagged with a fixed
 * index, pushes its parameters through RpcUtil in parameter order, and hands the message to
 * StackCore to transmit. RpcUtil keeps a separate list per wire type, so a parameter's slot is its
 * position among the parameters of the same wire type, and the receiving side must read it in that
 * order. Array parameters are capped at 32 elements; a longer list throws before send, so nothing
 * is transmitted for that call.
 */
using System.Collections.Generic;

namespace SolbeNix
{
    // 服务端协议 CS
    public class ServerRpc
    {
        /// <summary>
        /// Every member is static, so an instance carries no state and the constructor does
        /// nothing.
        /// </summary>
        public ServerRpc()
        {

        }

        /// <summary>
        /// Goes through StackCore.Instance, which creates a StackCore object if the scene has none.
        /// SendRpc drops the message silently while that object has no network core yet.
        /// </summary>
        private static void send(rpc.Rpc r)
        {
            StackCore.Instance.SendRpc(r);
        }
        
  
        // RPC <PlayerAchievement> CS( index = 57 )
        public static void PlayerAchievementServerCmd( uint p1, ulong p2, uint p3 )
        {
            // Slots: p1 is uint32[0], p3 is uint32[1] and p2 is uint64[0]; the uint64 push between
            // them does not shift the uint32 positions.
            var r = new rpc.Rpc {index = 57, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32(r, p3);
            send(r);
        }

        // RPC <PlayerAttribute> CS( index = 1 )
        public static void PlayerAttributeServerCmd( uint p1, ulong p2, List<uint> p3, List<string> p4 )
        {
            // Slots: p1 is uint32[0], p3 is uint32[1], p2 is uint64[0] and p4 is string[0]. A null
            // p3 or p4 still fills its slot, with an empty entry.
            var r = new rpc.Rpc {index = 1, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            RpcUtil.push_string_array(r, p4);
            send(r);
        }

        // RPC <PlayerAvg> CS( index = 3 )
        public static void PlayerAvgServerCmd( uint p1, ulong p2, List<uint> p3, List<string> p4 )
        {
            // Same layout as PlayerAttribute: p1 uint32[0], p3 uint32[1], p2 uint64[0], p4
            // string[0], with each string ASCII-encoded.
            var r = new rpc.Rpc {index = 3, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            RpcUtil.push_string_array(r, p4);
            send(r);
        }

        // RPC <PlayerBackpack> CS( index = 5 )
        public static void PlayerBackpackServerCmd( uint p1, ulong p2, List<uint> p3, List<string> p4 )
        {
            // Layout is p1 uint32[0], p3 uint32[1], p2 uint64[0], p4 string[0]. More than 32
            // elements in p3 or p4 throws before send.
            var r = new rpc.Rpc {index = 5, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            RpcUtil.push_string_array(r, p4);
            send(r);
        }

        // RPC <PlayerBattle> CS( index = 7 )
        public static void PlayerBattleServerCmd( uint p1, ulong p2, List<uint> p3 )
        {
            // There is no string slot here: p1 is uint32[0], p3 is uint32[1], p2 is uint64[0].
            var r = new rpc.Rpc {index = 7, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            send(r);
        }

        // RPC <PlayerChannel> CS( index = 9 )
        public static void PlayerChannelServerCmd( uint p1, List<uint> p2, List<string> p3 )
        {
            // There is no uint64 slot here: p1 is uint32[0], p2 is uint32[1], p3 is string[0].
            var r = new rpc.Rpc {index = 9, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint32_array(r, p2);
            RpcUtil.push_string_array(r, p3);
            send(r);
        }

        // RPC <PlayerCharCards> CS( index = 15 )
        public static void PlayerCharCardsServerCmd( uint p1, ulong p2, List<string> p3 )
        {
            // p1 is uint32[0], p2 is uint64[0] and p3 is string[0]; the string list holds the only
            // array.
            var r = new rpc.Rpc {index = 15, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_string_array(r, p3);
            send(r);
        }

        // RPC <PlayerChat> CS( index = 11 )
        public static void PlayerChatServerCmd( uint p1, List<uint> p2, List<byte[]> p3 )
        {
            // p3 is raw bytes, not text, so it skips ASCII encoding. Slots: p1 uint32[0], p2
            // uint32[1], p3 string[0].
            var r = new rpc.Rpc {index = 11, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint32_array(r, p2);
            RpcUtil.push_bytes_array(r, p3);
            send(r);
        }

        // RPC <PlayerClothes> CS( index = 13 )
        public static void PlayerClothesServerCmd( uint p1, ulong p2, List<uint> p3, List<string> p4 )
        {
            // Layout is p1 uint32[0], p3 uint32[1], p2 uint64[0], p4 string[0].
            var r = new rpc.Rpc {index = 13, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            RpcUtil.push_string_array(r, p4);
            send(r);
        }

        // RPC <PlayerCommonInfo> CS( index = 17 )
        public static void PlayerCommonInfoServerCmd( uint p1, ulong p2, List<uint> p3, List<string> p4 )
        {
            // Uses the four-slot layout shared by several commands here: uint32[0] is p1,
            // uint32[1] is p3, uint64[0] is p2, string[0] is p4.
            var r = new rpc.Rpc {index = 17, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            RpcUtil.push_string_array(r, p4);
            send(r);
        }

        // RPC <PlayerCompetition> CS( index = 19 )
        public static void PlayerCompetitionServerCmd( uint p1, ulong p2, List<uint> p3 )
        {
            // p1 is uint32[0], p3 is uint32[1], p2 is uint64[0]; p3 is capped at 32 elements.
            var r = new rpc.Rpc {index = 19, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            send(r);
        }

        // RPC <PlayerCurrency> CS( index = 21 )
        public static void PlayerCurrencyServerCmd( uint p1, ulong p2, List<uint> p3 )
        {
            // Same three-slot layout as PlayerCompetition: p1 uint32[0], p3 uint32[1], p2
            // uint64[0].
            var r = new rpc.Rpc {index = 21, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            send(r);
        }

        // RPC <PlayerEducation> CS( index = 23 )
        public static void PlayerEducationServerCmd( uint p1, ulong p2, string p3 )
        {
            // p3 is a single string, stored as a one-element string entry. A null p3 throws while
            // encoding, before send.
            var r = new rpc.Rpc {index = 23, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_string(r, p3);
            send(r);
        }

        // RPC <PlayerEnergy> CS( index = 25 )
        public static void PlayerEnergyServerCmd( uint p1, ulong p2 )
        {
            // Only scalars, so this call can never hit the array cap: p1 is uint32[0], p2 is
            // uint64[0].
            var r = new rpc.Rpc {index = 25, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            send(r);
        }

        // RPC <PlayerEvent> CS( index = 55 )
        public static void PlayerEventServerCmd( uint p1, uint p2, string p3 )
        {
            // Two uint32 scalars: p1 is uint32[0] and p2 is uint32[1], followed by p3 at
            // string[0].
            var r = new rpc.Rpc {index = 55, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint32(r, p2);
            RpcUtil.push_string(r, p3);
            send(r);
        }

        // RPC <PlayerFinale> CS( index = 27 )
        public static void PlayerFinaleServerCmd( uint p1, ulong p2, List<uint> p3 )
        {
            // p1 is uint32[0], p3 is uint32[1], p2 is uint64[0].
            var r = new rpc.Rpc {index = 27, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            send(r);
        }

        // RPC <PlayerFriend> CS( index = 29 )
        public static void PlayerFriendServerCmd( uint p1, ulong p2, List<uint> p3, List<string> p4 )
        {
            // p1 is uint32[0], p3 is uint32[1], p2 is uint64[0], p4 is string[0].
            var r = new rpc.Rpc {index = 29, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            RpcUtil.push_string_array(r, p4);
            send(r);
        }

        // RPC <PlayerGm> CS( index = 31 )
        public static void PlayerGmServerCmd( string p1, List<string> p2 )
        {
            // Only string slots here: p1 is string[0] as a single value and p2 is string[1] as an
            // array, so the reader can tell them apart only by position.
            var r = new rpc.Rpc {index = 31, };
            RpcUtil.push_string(r, p1);
            RpcUtil.push_string_array(r, p2);
            send(r);
        }

        // RPC <PlayerInteraction> CS( index = 33 )
        public static void PlayerInteractionServerCmd( uint p1, ulong p2, List<uint> p3, List<string> p4 )
        {
            // Four-slot layout: p1 uint32[0], p3 uint32[1], p2 uint64[0], p4 string[0].
            var r = new rpc.Rpc {index = 33, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            RpcUtil.push_string_array(r, p4);
            send(r);
        }

        // RPC <PlayerLoginBonus> CS( index = 35 )
        public static void PlayerLoginBonusServerCmd( uint p1, ulong p2, List<uint> p3, List<string> p4 )
        {
            // Four-slot layout: p1 uint32[0], p3 uint32[1], p2 uint64[0], p4 string[0].
            var r = new rpc.Rpc {index = 35, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            RpcUtil.push_string_array(r, p4);
            send(r);
        }

        // RPC <PlayerMail> CS( index = 37 )
        public static void PlayerMailServerCmd( uint p1, ulong p2, List<uint> p3, List<string> p4 )
        {
            // Four-slot layout: p1 uint32[0], p3 uint32[1], p2 uint64[0], p4 string[0].
            var r = new rpc.Rpc {index = 37, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            RpcUtil.push_string_array(r, p4);
            send(r);
        }

        // RPC <PlayerMap> CS( index = 39 )
        public static void PlayerMapServerCmd( uint p1, ulong p2, List<uint> p3 )
        {
            // Three-slot layout: p1 uint32[0], p3 uint32[1], p2 uint64[0].
            var r = new rpc.Rpc {index = 39, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            send(r);
        }

        // RPC <PlayerMission> CS( index = 41 )
        public static void PlayerMissionServerCmd( uint p1, ulong p2, List<uint> p3, List<string> p4 )
        {
            // Four-slot layout: p1 uint32[0], p3 uint32[1], p2 uint64[0], p4 string[0].
            var r = new rpc.Rpc {index = 41, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            RpcUtil.push_string_array(r, p4);
            send(r);
        }

        // RPC <PlayerNaming> CS( index = 43 )
        public static void PlayerNamingServerCmd( uint p1, ulong p2, List<byte[]> p3 )
        {
            // p3 holds raw byte arrays at string[0], next to p1 at uint32[0] and p2 at uint64[0];
            // no text encoding is applied.
            var r = new rpc.Rpc {index = 43, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_bytes_array(r, p3);
            send(r);
        }

        // RPC <PlayerOwnership> CS( index = 45 )
        public static void PlayerOwnershipServerCmd( uint p1, ulong p2, List<uint> p3 )
        {
            // Three-slot layout: p1 uint32[0], p3 uint32[1], p2 uint64[0].
            var r = new rpc.Rpc {index = 45, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            send(r);
        }

        // RPC <PlayerProgress> CS( index = 47 )
        public static void PlayerProgressServerCmd( uint p1, ulong p2, List<uint> p3, List<string> p4 )
        {
            // Four-slot layout: p1 uint32[0], p3 uint32[1], p2 uint64[0], p4 string[0].
            var r = new rpc.Rpc {index = 47, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            RpcUtil.push_string_array(r, p4);
            send(r);
        }

        // RPC <PlayerSchedule> CS( index = 51 )
        public static void PlayerScheduleServerCmd( uint p1, ulong p2, List<uint> p3, List<string> p4 )
        {
            // Four-slot layout: p1 uint32[0], p3 uint32[1], p2 uint64[0], p4 string[0].
            var r = new rpc.Rpc {index = 51, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            RpcUtil.push_string_array(r, p4);
            send(r);
        }

        // RPC <PlayerSession> CS( index = 49 )
        public static void PlayerSessionServerCmd( uint p1, ulong p2 )
        {
            // Scalars only: p1 is uint32[0], p2 is uint64[0].
            var r = new rpc.Rpc {index = 49, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            send(r);
        }

        // RPC <PlayerShareInfo> CS( index = 53 )
        public static void PlayerShareInfoServerCmd( uint p1, ulong p2, List<uint> p3, List<string> p4 )
        {
            // Four-slot layout: p1 uint32[0], p3 uint32[1], p2 uint64[0], p4 string[0].
            var r = new rpc.Rpc {index = 53, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            RpcUtil.push_string_array(r, p4);
            send(r);
        }

        // RPC <PlayerShop> CS( index = 59 )
        public static void PlayerShopServerCmd( uint p1, ulong p2, List<uint> p3, List<string> p4 )
        {
            // Four-slot layout: p1 uint32[0], p3 uint32[1], p2 uint64[0], p4 string[0].
            var r = new rpc.Rpc {index = 59, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            RpcUtil.push_string_array(r, p4);
            send(r);
        }

        // RPC <PlayerStatisticser> CS( index = 61 )
        public static void PlayerStatisticserServerCmd( uint p1, List<uint> p2, List<string> p3 )
        {
            // Same shape as PlayerChannel: p1 uint32[0], p2 uint32[1], p3 string[0], with no
            // uint64 slot.
            var r = new rpc.Rpc {index = 61, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint32_array(r, p2);
            RpcUtil.push_string_array(r, p3);
            send(r);
        }

        // RPC <PlayerTokenSystem> CS( index = 62 )
        public static void PlayerTokenSystemServerCmd( uint p1, ulong p2, List<uint> p3 )
        {
            // Three-slot layout: p1 uint32[0], p3 uint32[1], p2 uint64[0].
            var r = new rpc.Rpc {index = 62, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            send(r);
        }

        // RPC <PlayerVip> CS( index = 64 )
        public static void PlayerVipServerCmd( uint p1, ulong p2, List<uint> p3, List<string> p4 )
        {
            // Four-slot layout: p1 uint32[0], p3 uint32[1], p2 uint64[0], p4 string[0].
            var r = new rpc.Rpc {index = 64, };
            RpcUtil.push_uint32(r, p1);
            RpcUtil.push_uint64(r, p2);
            RpcUtil.push_uint32_array(r, p3);
            RpcUtil.push_string_array(r, p4);
            send(r);
        }
    }
}
