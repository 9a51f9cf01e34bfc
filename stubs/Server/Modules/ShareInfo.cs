// Stand-in for the game's server: the ShareInfo module (index 53), a player's public profile.
using System.Collections.Generic;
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
        // "backpack": {carry index: {"id", "level"}}, "common_info": {"level", "rank", "char_id", "clothes_id"}, "Finale",
        // "Name", "Ownership" (CGs)}; the attributes are the 13 basic ones and the battle ones (14-17) the client's
        // PlayerAttrs computes from them, and the backpack the carried equipment. Another player stores no attributes,
        // counts or equipment: zeros and none. An unknown player gives 1.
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
                profile = Profile(p.Uid, p.Name, p.BasicAttrs, p.Level, p.Rank, p.CharId, p.ClothesId);
                profile["Achievement"] = new JsonObject
                {
                    ["point"] = p.AchievementPoint, ["champion"] = p.ChampionTimes, ["victory"] = p.VictoryTimes,
                    ["sr"] = p.SrEquipCount, ["pvp"] = 0,
                };
                foreach (KeyValuePair<int, int> carry in p.BackpackCarries[BackpackEquipment - 1])
                {
                    BackpackItem item = p.BackpackItems[BackpackEquipment - 1][carry.Value];
                    profile["backpack"][carry.Key.ToString()] = new JsonObject { ["id"] = item.Iid, ["level"] = item.Lv };
                }
                profile["Finale"] = p.FinaleCount;
                profile["Ownership"] = p.Cgs.Count;
            }
            else if (req.Cmd == 1 && p.OtherPlayers.ContainsKey(key))
            {
                OtherPlayer other = p.OtherPlayers[key];
                profile = Profile(other.Acc, other.Name, new uint[13], other.Lv, 1, other.Character, other.Clothes);
            }
            if (profile == null)
            {
                return Reply(req, req.Cmd + 1).U32(ShareInfoNotFound).Bytes();
            }
            return Reply(req, req.Cmd + 1).U32(Success).Bytes(Encoding.UTF8.GetBytes(profile.ToJsonString()));
        }

        private static JsonObject Profile(string id, string name, uint[] basicAttrs, uint level, uint rank, uint charId, uint clothesId)
        {
            JsonObject attrs = new JsonObject();
            for (int i = 0; i < basicAttrs.Length; i++)
            {
                attrs[(i + 1).ToString()] = basicAttrs[i];
            }
            // PlayerAttrs.ComputeBattleAttr, without the equipment's and outfit's bonus: a tenth of three basic ones each,
            // Attack of strength, vitality and cooking, Precision of intelligence, dexterity and spear, Dodge of riding,
            // dancing and chess, Luck of manner, sociality and music.
            attrs["14"] = (basicAttrs[0] + basicAttrs[2] + basicAttrs[10]) / 10;
            attrs["15"] = (basicAttrs[4] + basicAttrs[3] + basicAttrs[1]) / 10;
            attrs["16"] = (basicAttrs[7] + basicAttrs[6] + basicAttrs[11]) / 10;
            attrs["17"] = (basicAttrs[8] + basicAttrs[5] + basicAttrs[9]) / 10;
            return new JsonObject
            {
                ["id"] = id,
                ["Achievement"] = new JsonObject { ["point"] = 0, ["champion"] = 0, ["victory"] = 0, ["sr"] = 0, ["pvp"] = 0 },
                ["Attribute"] = attrs,
                ["backpack"] = new JsonObject(),
                ["common_info"] = new JsonObject { ["level"] = level, ["rank"] = rank, ["char_id"] = charId, ["clothes_id"] = clothesId },
                ["Finale"] = 0,
                ["Name"] = name,
                ["Ownership"] = 0,
            };
        }
    }
}
