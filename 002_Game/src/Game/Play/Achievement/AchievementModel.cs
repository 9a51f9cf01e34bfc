/*
 * Keeps the client-side achievement state built from JSON messages sent by the server and answers
 * the UI's queries about it. ProcessJsonInitData must finish, possibly over several blocks, before
 * IsReady turns true, and ProcessJsonResult refuses input until then. Each incoming ID is looked
 * up in the design table and lazily turned into an Achievement. That Achievement is held both in a
 * flat map and in a per-group sorted list, then linked to its parent and children. Gained and
 * opened results are also queued for GetNextResult, while reward messages clear the unrewarded
 * flags that HasUnrewarded reads.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Game.Core.Common;
using Game.Form.Table;

namespace Game.Play.Achievement
{
    public sealed class AchievementModel
    {
        /// <summary>
        /// Shape of one init data block. The flag bits say which of point, achieved, opened and
        /// reward are present and whether more blocks follow, and each list is read only when its
        /// bit is set.
        /// </summary>
        private class RawInitData
        {
            public int flag { get; set; }
            public int point { get; set; }
            public List<int> achieved { get; set; }
            public List<int> opened { get; set; }
            public List<int> reward { get; set; }
        }

        /// <summary>
        /// One entry of a result message. For PointIncreased, data.v1 is the point value expected
        /// to be replaced and data.v2 the new value; the other handled types use only data.id.
        /// </summary>
        private class RawResult
        {
            public ResultTypes type { get; set; }
            public RawResultData data { get; set; }

            public class RawResultData
            {
                public int id { get; set; }
                public int v1 { get; set; }
                public int v2 { get; set; }
            }
        }
        /// <summary>
        /// Current point total, changed only through the compare-and-set in UpdatePoint.
        /// </summary>
        private int _point = 0;
        /// <summary>
        /// Cached design table, fetched from the manager on first use by GetDesignTable.
        /// </summary>
        private AchievementDesignTable _design = null;
        /// <summary>
        /// Every achievement created so far, keyed by ID; nothing in this class removes entries.
        /// </summary>
        private Dictionary<int, Achievement> _achievements = new Dictionary<int,Achievement>();
        /// <summary>
        /// The same Achievement instances grouped by design type. SortedList keeps each group in
        /// ascending ID order, which is the order GetTopLevelListByTypeAndCharacter returns.
        /// </summary>
        private Dictionary<GroupTypes, SortedList<int, Achievement>> _groupedAchievementList =
            new Dictionary<GroupTypes, SortedList<int, Achievement>>();
        /// <summary>
        /// Gained and opened results waiting for the UI, taken out in arrival order by
        /// GetNextResult.
        /// </summary>
        private Queue<AchievementResult> _resultQueue = new Queue<AchievementResult>();
        /// <summary>
        /// Last reward reported by the server. It starts as an empty instance and becomes null if a
        /// reward message fails to parse.
        /// </summary>
        private AchievementReward _reward = new AchievementReward();

        private bool _isDesignLoaded = false;
        private bool _isInitDataLoaded = false;
        /// <summary>
        /// True only once the design defaults are loaded and an init block without the More flag
        /// has been processed.
        /// </summary>
        public bool IsReady { get { return _isDesignLoaded && _isInitDataLoaded; } }

        private AchievementDesignTable GetDesignTable()
        {
            if (_design == null) {
                _design = SingletonBase<Game.Core.Form.DesignTableManager>.Instance.GetDesignTable<AchievementDesignTable>();
            }
            return _design;
        }

        /// <summary>
        /// Returns the existing achievement for id, or creates it from the design table and
        /// registers it in both collections. IDs missing from the table yield null and nothing is
        /// stored, so callers must check. The ContainsKey guard also keeps SortedList.Add from
        /// throwing on a repeated ID.
        /// </summary>
        private Achievement CreateAndGetAchievement(int id)
        {
            if (!_achievements.ContainsKey(id)) {
                AchievementDesignTable design = GetDesignTable();
                if (!design.IsIDExist(id)) {
                    return null;
                }
                Achievement achv = new Achievement {
                    ID = id,
                    Design = design.GetDesignData(id),
                };
                _achievements[id] = achv;
                if (!_groupedAchievementList.ContainsKey(achv.Design.Type)) {
                    _groupedAchievementList[achv.Design.Type] = new SortedList<int, Achievement>();
                }
                _groupedAchievementList[achv.Design.Type].Add(id, achv);
            }
            return _achievements[id];
        }

        private void AddAchieved(int id)
        {
            Achievement achv = CreateAndGetAchievement(id);
            if (achv == null) {
                TitanUtil.Log.Warn("invalid achieved id {0}", id);
                return;
            }
            achv.IsAchieved = true;
        }

        private void AddOpened(int id)
        {
            Achievement achv = CreateAndGetAchievement(id);
            if (achv == null) {
                TitanUtil.Log.Warn("invalid opened id {0}", id);
                return;
            }
            achv.IsOpened = true;
        }

        private void AddHasReward(int id)
        {
            Achievement achv = CreateAndGetAchievement(id);
            if (achv == null) {
                TitanUtil.Log.Warn("invalid reward id {0}", id);
                return;
            }
            // Only achievements whose design grants a positive item ID and count become
            // unrewarded. One with ItemID 0 stays false even when the server lists it.
            if (achv.Design.Reward.ItemID > 0 && achv.Design.Reward.ItemCount > 0) {
                achv.IsUnrewarded = true;
            }
        }
        private void RemoveHasReward(int id)
        {
            // Going through CreateAndGetAchievement means an ID first seen here is still created
            // and grouped, but without parent links.
            Achievement achv = CreateAndGetAchievement(id);
            if (achv == null) {
                TitanUtil.Log.Warn("invalid reward id {0}", id);
                return;
            }
            achv.IsUnrewarded = false;
        }


        /// <summary>
        /// Runs once, on the first init block, before the server lists are applied. It marks the
        /// design's default IDs as opened and then links each achievement existing at that point to
        /// its parent. A parent not created yet is logged and skipped; InsertNewChild links such
        /// children later, once the parent appears.
        /// </summary>
        private void LoadFromDesign()
        {
            AchievementDesignTable table = GetDesignTable();
            // Load default opens
            int[] defaults = table.GetDefaultOpenIDArray();
            foreach (int id in defaults) {
                AddOpened(id);
            }
            // Load structure
            foreach (Achievement achv in _achievements.Values) {
                int parentId = achv.Design.ParentID;
                // ParentID 0 marks a top-level achievement.
                if (parentId == 0) {
                    continue;
                }
                if (!_achievements.ContainsKey(parentId)) {
                    TitanUtil.Log.Error("achievement {0}: parent/child 'open' setting mismatch", achv.ID);
                    continue;
                }
                Achievement parent = _achievements[parentId];
                parent.InsertChild(achv);
            }
        }

        /// <summary>
        /// Builds a result carrying the design data for the UI. IDs unknown to the design table are
        /// logged and not queued.
        /// </summary>
        private void ResultEnqueue(ResultTypes type, int id)
        {
            AchievementDesignTable design = GetDesignTable();
            if (!design.IsIDExist(id)) {
                TitanUtil.Log.Warn("result type {0} invalid id {1}", type, id);
                return;
            }
            AchievementResult result = new AchievementResult {
                ResultType = type,
                ID = id,
                Design = design.GetDesignData(id),
            };
            _resultQueue.Enqueue(result);
        }

        /// <summary>
        /// Compare-and-set: the new value applies only if the current point equals old_point. With
        /// _point 10, v1 10 and v2 15 set it to 15, while v1 8 leaves it at 10.
        /// </summary>
        private void UpdatePoint(int old_point, int new_point)
        {
            if (_point != old_point) {
                return;
            }
            _point = new_point;
        }

        /// <summary>
        /// True when testValue shares any bit with checkFlag.
        /// </summary>
        private static bool HasInitDataFlag(int testValue, InitDataFlag checkFlag)
        {
            return ((testValue & (int)checkFlag) > 0) ? true : false;
        }

        /// <summary>
        /// Parses one init block and applies its parts in a fixed order: point, achieved, opened,
        /// reward. It returns false only when deserialization throws JsonSerializationException,
        /// leaving state unchanged.
        /// </summary>
        public bool ProcessJsonInitData(string jsonInitData)
        {
            RawInitData initData = null;
            try {
                initData = Newtonsoft.Json.JsonConvert.DeserializeObject<RawInitData>(jsonInitData);
            }
            catch (JsonSerializationException e) {
                TitanUtil.Log.Error("init data deserialize error: {0} raw json: '{1}'", e.Message, jsonInitData);
                return false;
            }

            // Design defaults load on the first successfully parsed block, so they exist before
            // the server lists link into them.
            if (!_isDesignLoaded) {
                LoadFromDesign();
                _isDesignLoaded = true;
            }

            // Process data assuming the whole structure is correct
            // Process point
            if (HasInitDataFlag(initData.flag, InitDataFlag.HasPoint)) {
                // Passing 0 as the expected old value means the point is taken only while it is
                // still 0. Once a block sets it to, say, 40, a later block's point is ignored.
                UpdatePoint(0, initData.point);
            }
            // Process achieved list
            if (HasInitDataFlag(initData.flag, InitDataFlag.HasAchieved)) {
                for (int i = 0; i < initData.achieved.Count; ++i) {
                    int id = initData.achieved[i];
                    AddAchieved(id);
                    // InsertNewChild needs the entry that AddAchieved just created, so this order
                    // matters. IDs the design table rejects only produce warnings.
                    InsertNewChild(id);
                }
            }
            // Process opened list
            if (HasInitDataFlag(initData.flag, InitDataFlag.HasOpened)) {
                for (int i = 0; i < initData.opened.Count; ++i) {
                    int id = initData.opened[i];
                    AddOpened(id);
                    InsertNewChild(id);
                }
            }
            // Process reward list
            if (HasInitDataFlag(initData.flag, InitDataFlag.HasReward)) {
                for (int i = 0; i < initData.reward.Count; ++i) {
                    int id = initData.reward[i];
                    // Reward IDs are only flagged here, not linked into the tree.
                    AddHasReward(id);
                }
            }
            // Done?
            if (HasInitDataFlag(initData.flag, InitDataFlag.More)) {
                TitanUtil.Log.Info("wait for subsequent init data ...");
            }
            else {
                _isInitDataLoaded = true;
                TitanUtil.Log.Info("all init data processed, system is ready");
            }
            return true;
        }

        /// <summary>
        /// Applies a list of server results in order. It returns false before init finishes or on a
        /// parse error, and otherwise returns true even when individual entries are skipped.
        /// </summary>
        public bool ProcessJsonResult(string jsonResult)
        {
            if (!IsReady) {
                TitanUtil.Log.Warn("init data is not yet ready");
                return false;
            }

            List<RawResult> resultList = null;
            try {
                resultList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RawResult>>(jsonResult);
            }
            catch (JsonSerializationException e) {
                TitanUtil.Log.Error("result deserialize error: {0} raw json: '{1}'", e.Message, jsonResult);
                return false;
            }
            // Process all
            for (int i = 0; i < resultList.Count; ++i) {
                RawResult result = resultList[i];
                switch (result.type) {
                    case ResultTypes.Gained: {
                        int id = result.data.id;
                        AddAchieved(id);
                        // Links the achievement into the tree, then flags it unrewarded if its
                        // design has a reward, and finally queues it for GetNextResult.
                        InsertNewChild(id);
                        AddHasReward(id);
                        ResultEnqueue(result.type, id);
                        break;
                    }
                    case ResultTypes.Opened: {
                        int id = result.data.id;
                        AddOpened(id);
                        InsertNewChild(id);
                        ResultEnqueue(result.type, id);
                        break;
                    }
                    case ResultTypes.PointIncreased: {
                        // A mismatched v1 leaves the point untouched, with no log.
                        UpdatePoint(result.data.v1, result.data.v2);
                        break;
                    }
                    default: {
                        TitanUtil.Log.Warn("unknown result type: {0}", result.type);
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Replaces the stored reward with the parsed one and clears the unrewarded flag of that
        /// reward's achievement ID.
        /// </summary>
        public bool ProcessJsonReward(string jsonReward)
        {
            try {
                _reward = Newtonsoft.Json.JsonConvert.DeserializeObject<AchievementReward>(jsonReward);
            }
            catch (JsonSerializationException e) {
                TitanUtil.Log.Error("reward data deserialize error: {0} raw json: '{1}'", e.Message, jsonReward);
                _reward = null;
                return false;
            }
            RemoveHasReward(_reward.ID);
            return true;
        }

        /// <summary>
        /// The JSON body is a single GroupTypes value. Clears the unrewarded flag on every
        /// achievement of that group, and returns false for Unknown or for a group with no
        /// achievements created yet.
        /// </summary>
        public bool ProcessJsonRewardAll(string jsonType)
        {
            GroupTypes type = GroupTypes.Unknown;
            try {
                type = Newtonsoft.Json.JsonConvert.DeserializeObject<GroupTypes>(jsonType);
            }
            catch (JsonSerializationException e) {
                TitanUtil.Log.Error("reward data deserialize error: {0} raw json: '{1}'", e.Message, jsonType);
                return false;
            }
            if (type == GroupTypes.Unknown) {
                return false;
            }
            if (!_groupedAchievementList.ContainsKey(type)) {
                return false;
            }
            List<Achievement> list = new List<Achievement>(_groupedAchievementList[type].Values);
            for (int i = 0; i < list.Count; ++i) {
                list[i].IsUnrewarded = false;
            }
            return true;
        }

        /// <summary>
        /// Links achievement id in both directions. Every existing achievement whose ParentID is id
        /// becomes its child, and it becomes a child of its own parent if that parent exists. The
        /// full scan covers children that arrived before their parent.
        /// </summary>
        private void InsertNewChild(int id)
        {
            // Retrieve new child's parent ID
            if (!_achievements.ContainsKey(id)) {
                TitanUtil.Log.Warn("invalid child id {0}", id);
                return;
            }
            Achievement child = _achievements[id];
            // Link children that arrived before this achievement was created
            foreach (Achievement other in _achievements.Values) {
                if (other.Design.ParentID == id) {
                    child.InsertChild(other);
                }
            }
            int parentId = child.Design.ParentID;
            if (parentId == 0) {
                return;
            }
            if (!_achievements.ContainsKey(parentId)) {
                TitanUtil.Log.Warn("invalid parent id {0} of child id {1}", parentId, id);
                return;
            }
            Achievement parent = _achievements[parentId];
            parent.InsertChild(child);
        }

        public int GetPoint()
        {
            return _point;
        }

        /// <summary>
        /// Returns a new list, so callers may change it without touching the model. Achievements
        /// with a parent are dropped, and a charID above 0 also drops other characters' entries.
        /// For charID 3 only top-level entries with CharacterID 3 remain, while 0 keeps every
        /// top-level entry.
        /// </summary>
        public List<Achievement> GetTopLevelListByTypeAndCharacter(GroupTypes type, int charID)
        {
            if (!_groupedAchievementList.ContainsKey(type)) {
                return new List<Achievement>();
            }
            List<Achievement> list = new List<Achievement>(_groupedAchievementList[type].Values);
            list.RemoveAll(a => {
                if (a.HasParent) {
                    return true;
                }
                if (charID > 0 && a.Design.CharacterID != charID) {
                    return true;
                }
                return false;
            });
            return list;
        }

        /// <summary>
        /// Returns null once the queue is empty.
        /// </summary>
        public AchievementResult GetNextResult()
        {
            if (_resultQueue.Count == 0) {
                return null;
            }
            return _resultQueue.Dequeue();
        }

        public bool HasUnrewarded()
        {
            // Linear scan over all created achievements, stopping at the first unrewarded one.
            foreach (int key in _achievements.Keys) {
                if (_achievements[key].IsUnrewarded) {
                    return true;
                }
            }
            return false;
        }

        public AchievementReward GetReceivedReward()
        {
            return _reward;
        }
    }
}
