// Stand-in for the game's server: the ShareInfo module (index 53), a player's public profile.
using System.Text;
using System.Text.Json.Nodes;

namespace Server
{
    public sealed partial class PlayerState
    {
        /// <summary>This player's uid, as "/sh u" looks it up.</summary>
        public string Uid = "1";
    }

    public static partial class PlayerModules
    {
        private const uint ShareInfoNotFound = 1;

        // ShareInfo: AccReq 1 [account] -> 2 [errno] [UTF-8 JSON profile]; UidReq 3 [uid] -> 4 likewise. The profile is
        // {"id", "Achievement": {"point", "champion", "victory", "sr", "pvp"}, "Attribute": {type: value},
        // "backpack": [], "common_info": {"level", "rank", "char_id", "clothes_id"}, "Finale", "Name", "Ownership"};
        // an unknown player gives 1.
        private static rpc.Rpc ShareInfo(PlayerState p, Request req)
        {
            if (req.Cmd != 1 && req.Cmd != 3)
            {
                return null;
            }
            string key = req.Strings.Count > 0 ? Encoding.ASCII.GetString(req.Strings[0]) : string.Empty;
            JsonObject profile = null;
            if (req.Cmd == 1 ? key == p.Acc : key == p.Uid)
            {
                JsonObject attrs = new JsonObject();
                for (int i = 0; i < p.BasicAttrs.Length; i++)
                {
                    attrs[(i + 1).ToString()] = p.BasicAttrs[i];
                }
                profile = Profile(p.Uid, p.Name, p.AchievementPoint, attrs, p.Level, p.Rank, p.CharId, p.ClothesId);
            }
            else if (req.Cmd == 1 && p.OtherPlayers.ContainsKey(key))
            {
                OtherPlayer other = p.OtherPlayers[key];
                profile = Profile(other.Acc, other.Name, 0, new JsonObject(), other.Lv, 1, other.Character, other.Clothes);
            }
            if (profile == null)
            {
                return Reply(req, req.Cmd + 1).U32(ShareInfoNotFound).Bytes();
            }
            return Reply(req, req.Cmd + 1).U32(Success).Bytes(Encoding.UTF8.GetBytes(profile.ToJsonString()));
        }

        private static JsonObject Profile(string id, string name, uint point, JsonObject attrs, uint level, uint rank, uint charId, uint clothesId)
        {
            return new JsonObject
            {
                ["id"] = id,
                ["Achievement"] = new JsonObject { ["point"] = point, ["champion"] = 0, ["victory"] = 0, ["sr"] = 0, ["pvp"] = 0 },
                ["Attribute"] = attrs,
                ["backpack"] = new JsonArray(),
                ["common_info"] = new JsonObject { ["level"] = level, ["rank"] = rank, ["char_id"] = charId, ["clothes_id"] = clothesId },
                ["Finale"] = 0,
                ["Name"] = name,
                ["Ownership"] = 0,
            };
        }
    }
}
