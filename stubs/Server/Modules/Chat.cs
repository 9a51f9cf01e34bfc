// Stand-in for the game's server: the Chat module (index 11), public chat in the player's channel.
using System;
using System.Text;
using System.Text.Json.Nodes;

namespace Server
{
    public static partial class PlayerModules
    {
        /// <summary>The longest message the stand-in takes, in characters.</summary>
        public const int ChatMaxLength = 100;
        private const uint ChatExceedMaxLength = 1;

        // Chat (no request id, UTF-8 bytes): SendChat 0x01 [chat type] [message] -> 0x01 [errno] [];
        // a sent message then goes to the channel, the sender too, as ReceiveChat 0x02 [0]
        // ["[{"1": type, "2": charId, "3": name, "4": account, "5": message, "6": unix seconds}]"].
        private static rpc.Rpc Chat(PlayerState p, Request req)
        {
            if (req.Cmd != 0x01)
            {
                return null;
            }
            string message = req.Strings.Count > 0 ? Encoding.UTF8.GetString(req.Strings[0]) : string.Empty;
            if (message.Length > ChatMaxLength)
            {
                return ChatReply(0x01, ChatExceedMaxLength);
            }
            JsonObject chat = new JsonObject
            {
                ["1"] = req.Ints.Count > 0 ? req.Ints[0] : 1u,
                ["2"] = p.CharId,
                ["3"] = p.Name,
                ["4"] = p.Acc,
                ["5"] = message,
                ["6"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            };
            p.Push(ChatReply(0x02, Success, Encoding.UTF8.GetBytes(new JsonArray(chat).ToJsonString())));
            return ChatReply(0x01, Success);
        }

        private static rpc.Rpc ChatReply(uint cmd, uint errno, params byte[][] strings)
        {
            return new rpc.Rpc { index = 12 }.U32(cmd).U32(errno).Bytes(strings);
        }
    }
}
