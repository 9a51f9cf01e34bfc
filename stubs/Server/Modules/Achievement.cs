// Stand-in for the game's server: the Achievement module (index 57), the player's achievements and their rewards.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    /// <summary>An achievement's group and reward item, as the client's achievement table has them.</summary>
    public sealed class UnrewardedAchievement
    {
        /// <summary>GroupTypes: 1 Story, 2 Great, 3 Battle, 4 Common.</summary>
        public uint Group;
        public uint ItemId;
        public uint ItemCount;
    }

    public sealed partial class PlayerState
    {
        public uint AchievementPoint;
        public List<uint> AchievementsAchieved = new List<uint>();
        public List<uint> AchievementsOpened = new List<uint>();
        /// <summary>Gained and waiting for the reward, by achievement id.</summary>
        public SortedDictionary<uint, UnrewardedAchievement> AchievementsUnrewarded = new SortedDictionary<uint, UnrewardedAchievement>();
        /// <summary>The group and reward of each achievement by id; none known by default.</summary>
        public Dictionary<uint, UnrewardedAchievement> AchievementRewards = new Dictionary<uint, UnrewardedAchievement>();
        /// <summary>Results not yet polled: each a JSON {"type": ResultTypes, "data": {"id", "v1", "v2"}}.</summary>
        public List<string> AchievementResults = new List<string>();
    }

    public static partial class PlayerModules
    {
        private const uint AchievementRewardError = 3;
        private const uint AchievementRewardAllError = 4;
        private const int AchievementHasPoint = 1, AchievementHasAchieved = 2, AchievementHasOpened = 4, AchievementHasReward = 8;
        /// <summary>ResultTypes.Gained.</summary>
        private const int AchievementGained = 2;

        // Achievement: [cmd] [id] [int] -> [cmd] [id] [errno] [JSON]. InitData 17 -> 33 {"flag", "point", "achieved",
        // "opened", "reward"} in one block; Poll 18 -> Result 34 [results] or Empty 35 when none are waiting, a gained
        // one recorded as achieved and, when its reward is known, waiting for it;
        // Reward 19 [achievement] -> 36 {"ID", "Attrs": [], "Items": [{"ID", "Amount"}]}, 3 when it has no reward
        // waiting; RewardAll 20 [group] -> 37 "group", 4 when none of the group is rewarded. A reward item goes to
        // the backpack of other items, pushed as a backpack change; while that is full the reward waits.
        private static rpc.Rpc Achievement(PlayerState p, Request req)
        {
            uint arg = req.Ints.Count > 0 ? req.Ints[0] : 0;
            switch (req.Cmd)
            {
                case 17:
                    JsonObject init = new JsonObject
                    {
                        ["flag"] = AchievementHasPoint | AchievementHasAchieved | AchievementHasOpened | AchievementHasReward,
                        ["point"] = p.AchievementPoint,
                        ["achieved"] = UintArray(p.AchievementsAchieved),
                        ["opened"] = UintArray(p.AchievementsOpened),
                        ["reward"] = UintArray(p.AchievementsUnrewarded.Keys),
                    };
                    return AchievementReply(req, 33, Success, init.ToJsonString());
                case 18:
                    if (p.AchievementResults.Count == 0)
                    {
                        return AchievementReply(req, 35, Success, string.Empty);
                    }
                    string results = "[" + string.Join(",", p.AchievementResults) + "]";
                    foreach (JsonNode result in JsonNode.Parse(results).AsArray().Where(r => (int)r["type"] == AchievementGained))
                    {
                        uint id = (uint)result["data"]["id"];
                        UnrewardedAchievement gained;
                        if (!p.AchievementsAchieved.Contains(id))
                        {
                            p.AchievementsAchieved.Add(id);
                        }
                        if (p.AchievementRewards.TryGetValue(id, out gained))
                        {
                            p.AchievementsUnrewarded[id] = gained;
                        }
                    }
                    p.AchievementResults.Clear();
                    return AchievementReply(req, 34, Success, results);
                case 19:
                    UnrewardedAchievement reward;
                    if (!p.AchievementsUnrewarded.TryGetValue(arg, out reward) || !GiveAchievementReward(p, arg, reward))
                    {
                        return AchievementReply(req, 36, AchievementRewardError, string.Empty);
                    }
                    JsonObject json = new JsonObject
                    {
                        ["ID"] = arg,
                        ["Attrs"] = new JsonArray(),
                        ["Items"] = new JsonArray(new JsonObject { ["ID"] = reward.ItemId, ["Amount"] = reward.ItemCount }),
                    };
                    return AchievementReply(req, 36, Success, json.ToJsonString());
                case 20:
                    List<KeyValuePair<uint, UnrewardedAchievement>> group = p.AchievementsUnrewarded.Where(a => a.Value.Group == arg).ToList();
                    if (group.Count(a => GiveAchievementReward(p, a.Key, a.Value)) == 0)
                    {
                        return AchievementReply(req, 37, AchievementRewardAllError, string.Empty);
                    }
                    return AchievementReply(req, 37, Success, arg.ToString());
                default:
                    return null;
            }
        }

        /// <summary>Puts the item in the backpack of other items; false when it is full.</summary>
        private static bool GiveAchievementReward(PlayerState p, uint id, UnrewardedAchievement reward)
        {
            if (GiveItemPushed(p, 3, new BackpackItem { Iid = reward.ItemId, Amount = reward.ItemCount }) == 0)
            {
                return false;
            }
            p.AchievementsUnrewarded.Remove(id);
            return true;
        }

        private static JsonArray UintArray(IEnumerable<uint> values)
        {
            JsonArray array = new JsonArray();
            foreach (uint v in values)
            {
                array.Add(v);
            }
            return array;
        }

        private static rpc.Rpc AchievementReply(Request req, uint cmd, uint errno, string json)
        {
            return Reply(req, cmd).U32(errno).Str(json);
        }
    }
}
