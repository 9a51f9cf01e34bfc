/*
 * Holds the client's battle state and updates it from server replies. SendStatusVerifyReq and
 * SendAssistSelectedReq start managed battle RPCs. OnClientCmdReceived takes each reply, parses
 * its JSON into the shared base, perform and result info objects, raises battle events and
 * completes the waiting request by id. Base info mixes server data (enemy, points, used assists,
 * usable skills, buffed attributes) with local data read from the backpack, clothes, attributes
 * and design tables. IsBattleFinished is set from the enemy id on status verification and from the
 * perform result on assist selection. Rewards are parsed only when that result ends the battle.
 */
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Form;
using Game.Core.Scene;
using Game.Form.Row;
using Game.Form.Table;
using Game.Play.Attrs;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using TitanUtil;

namespace Game.Play.Battle
{
    /// <summary>
    /// Snapshot used to set up a round. SetBaseInfo refills the lists in place but replaces
    /// backpackAssist and the dictionaries with new objects on every successful call.
    /// </summary>
    public class BattleBaseInfo
    {
        public int   player;
        public int   enemy;
        public int   mount;
        public int   friendAssist;
        public List<int>                point;
        public List<int>                usedSelfAssist;
        public List<int>                usedFriendAssist;
        public List<int>                usableSkill;
        public List<int>                backpackAssist;
        public Dictionary<int, int>     equippedAssist;     //key: slot value: assist id
        public Dictionary<int, int>     skillBasePoint;    //key: skill group value points
        public Dictionary<int, float>   baseAttrs;
        public Dictionary<int, float>   buffedAttrs;

        public BattleBaseInfo()
        {
            point            = new List<int>();
            usedSelfAssist   = new List<int>();
            usedFriendAssist = new List<int>();
            usableSkill      = new List<int>();
            backpackAssist   = new List<int>();
            equippedAssist   = new Dictionary<int, int>();
            skillBasePoint   = new Dictionary<int, int>();
            baseAttrs        = new Dictionary<int, float>();
            buffedAttrs      = new Dictionary<int, float>();
        }
    }

    /// <summary>
    /// Outcome of one assist selection. SetPerformInfo overwrites every field from fixed positions
    /// of the reply array.
    /// </summary>
    public class BattlePerformInfo
    {
        public int                result;
        public int                skill;
        public int                assist;
        public int                player;
        public int                enemy;
        public int                playerStg;
        public int                enemyStg;
        public int                restraint;

        public List<int>          playerDamage;
        public List<int>          enemyDamage;
        public List<int>          attackEva;

        public BattlePerformInfo()
        {
            playerDamage = new List<int>();
            enemyDamage  = new List<int>();
            attackEva    = new List<int>();
        }
    }

    /// <summary>
    /// Rewards of a finished battle. money sums the gold item amounts instead of listing them in
    /// item.
    /// </summary>
    public class BattleResultInfo
    {
        public int                   enemy;
        public int                   result;
        public int                   rank;
        public int                   score;
        public int                   money;
        public List<RewardItem>      item;
        public List<RewardAttr>      attr;
        
        public BattleResultInfo()
        {
            item = new List<RewardItem>();
            attr = new List<RewardAttr>();
        }
    }

    public class RewardItem
    {
        public int    id;
        public int    amount;
    }

    public class RewardAttr
    {
        public int    id;
        public int    amount;
    }

    public sealed class PlayerBattle
    {
        private BattleBaseInfo   _baseInfo;
        private BattlePerformInfo _performInfo;
        private BattleResultInfo _resultInfo;
        /// <summary>
        /// The three info objects are created once and reused, so references taken from the
        /// accessors see later updates, except the base info members that SetBaseInfo replaces.
        /// </summary>
        public PlayerBattle()
        {
            Event = new EventDispatcher<BattleEvent>();

            _baseInfo = new BattleBaseInfo();
            _performInfo = new BattlePerformInfo();
            _resultInfo = new BattleResultInfo();
        }

        public EventDispatcher<BattleEvent> Event { get; private set; }
        public bool SkipPerform { get; set; }
        public bool IsBattleFinished { get; private set; }
        public bool IsGmMode { get; set; }


        public BattleBaseInfo BaseInfo
        {
            get { return _baseInfo; }
        }

        public BattlePerformInfo PerformInfo
        {
            get { return _performInfo; }
        }

        public BattleResultInfo ResultInfo
        {
            get { return _resultInfo; }
        }

        /// <summary>
        /// Creates a managed request with a 7f timeout and sends it only if creation reported no
        /// error. The caller gets the op either way and can watch it for the reply.
        /// </summary>
        public BattleRpcReq SendStatusVerifyReq()
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BattleRpcReq>(7f);
            if (op.Error == null)
            {
                op.Execute(BattleRpcCmd.StatusVerifyReq, null);
            }
            return op;
        }

        /// <summary>
        /// Sends strategy, assist id and assist type, in that order, as unsigned ints. Negative
        /// values wrap, so -1 becomes 4294967295.
        /// </summary>
        public BattleRpcReq SendAssistSelectedReq(int strategy, int assistID, int assistType)
        {
            var intargs = new List<uint>();
            intargs.Add((uint)strategy);
            intargs.Add((uint)assistID);
            intargs.Add((uint)assistType);
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BattleRpcReq>(7f);
            if (op.Error == null)
            {
                op.Execute(BattleRpcCmd.AssistSelectedReq, intargs);
            }
            return op;
        }

        /// <summary>
        /// intArgs[0] is always the error code. strArgs is JSON and is read only when the code is
        /// Success.
        /// </summary>
        public void OnClientCmdReceived(BattleRpcCmd cmd, ulong id, List<uint> intArgs, string strArgs)
        {
            var errorCode = (BattleRpcErrno)intArgs[0];
            int arg1 = 0;

            if(errorCode == BattleRpcErrno.Success)
            {
                switch (cmd)
                {
                    case BattleRpcCmd.StatusVerifyRply:
                        StatusVerified(strArgs);
                        break;

                    case BattleRpcCmd.AssistSelectedRply:
                        AssistSelected(strArgs);
                        break;

                    case BattleRpcCmd.GMStart:
                        GMStart();
                        break;

                    default:
                        Log.Error("Unexpected Command -- {0}", cmd);
                        break;
                }
            }
            else
            {
                // Every failure is first announced as GET_RPC_ERROR carrying the raw code.
                Event.Dispatch(BattleEventType.GET_RPC_ERROR, new BattleEvent((int)errorCode));

                // Progress and enemy errors also raise SET_IS_DONE. Assist, enemy and mode errors
                // read the offending id from intArgs[1], which must then be present.
                switch ((BattleRpcErrno)errorCode)
                {
                    case BattleRpcErrno.ProgressError:
                        Event.Dispatch(BattleEventType.SET_IS_DONE, new BattleEvent());
                        break;
                    case BattleRpcErrno.AssistError:
                        arg1 = (int)intArgs[1];
                        break;
                    case BattleRpcErrno.EnemyError:
                        arg1 = (int)intArgs[1];
                        Event.Dispatch(BattleEventType.SET_IS_DONE, new BattleEvent());
                        break;
                    case BattleRpcErrno.ModeError:
                        arg1 = (int)intArgs[1];
                        break;
                    default:
                        break;
                }
            }

            // Only a reply whose id matches a live managed op completes it. Done gets null on
            // success or an exception carrying arg1, which stays 0 unless the error read
            // intArgs[1].
            if(SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
            {
                var op = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<BattleRpcReq>(id);
                op.Done(BattleRpcReq.ToBattleException(errorCode, arg1));
            }
        }

        /// <summary>
        /// Key "1" holds the base info array. An enemy id of 0 marks the battle finished, so
        /// SET_IS_DONE is raised instead of SET_INFO_COMPLETE.
        /// </summary>
        private void StatusVerified(string replyInfo)
        {
            JObject jReplyInfo = JObject.Parse(replyInfo);
            var jBaseInfo = jReplyInfo["1"].ToObject<JArray>();
            SetBaseInfo(jBaseInfo);
            IsBattleFinished = (_baseInfo.enemy == 0 ? true : false);
            if (IsBattleFinished)
            {
                Event.Dispatch(BattleEventType.SET_IS_DONE, new BattleEvent());
            }
            else 
            {
                Event.Dispatch(BattleEventType.SET_INFO_COMPLETE, new BattleEvent());
            }
        }

        /// <summary>
        /// Keys "1" and "2" hold base and perform info. Key "3" holds rewards and is read only when
        /// the perform result ends the battle. START_PERFORM is raised whether or not the battle
        /// ended.
        /// </summary>
        private void AssistSelected(string replyInfo)
        {
            JObject jReplyInfo = JObject.Parse(replyInfo);
            var jBaseInfo = jReplyInfo["1"].ToObject<JArray>();
            var jPerformInfo = jReplyInfo["2"].ToObject<JArray>();
            SetBaseInfo(jBaseInfo);
            SetPerformInfo(jPerformInfo);
            IsBattleFinished = IsFinished(_performInfo.result);
            if (IsBattleFinished)
            {
                var jRewardInfo = jReplyInfo["3"].ToObject<JArray>();
                SetRewardInfo(jRewardInfo);
            }
            Event.Dispatch(BattleEventType.START_PERFORM, new BattleEvent());
        }

        /// <summary>
        /// Switches to the routine scene, passing home and battle as arguments, only when the
        /// current scene is home; anywhere else it just logs a warning.
        /// </summary>
        private void GMStart()
        { 
            if(SingletonBase<SceneManager>.Instance.CurScene.SceneName == "home")
            {
                SingletonBase<SceneManager>.Instance.SwitchScene("routine", new object[] { "home", "battle" });
            }
            else
            {
                Log.Warn("This command works in Scene Home only");
            }
        }

        /// <summary>
        /// Array layout: 0 enemy id, 1 point list, 2 friend assist, 3 used self assists, 4 used
        /// friend assists, 5 usable skills, 6 buffed attribute object keyed by numeric strings.
        /// Indexes 0 to 2 are read without checks. The remaining fields come from local player
        /// state.
        /// </summary>
        private void SetBaseInfo(JArray jBaseInfo)
        {
            if(jBaseInfo == null)
            {
                Log.Error("get null json base info data");
                return;
            }

            _baseInfo.enemy = (int)jBaseInfo[0];
            _baseInfo.friendAssist = (int)jBaseInfo[2];
            //init point
            _baseInfo.point.Clear();
            var points = jBaseInfo[1].ToObject<JArray>();
            for (int i = 0; i < points.Count; ++i)
            {
                _baseInfo.point.Add((int)points[i]);
            }
            //init usedSelfAssist
            _baseInfo.usedSelfAssist.Clear();
            if(jBaseInfo[3] != null)
            {
                var usedSelfAssist = jBaseInfo[3].ToObject<JArray>();
                for (int i = 0; i < usedSelfAssist.Count; ++i)
                {
                    _baseInfo.usedSelfAssist.Add((int)usedSelfAssist[i]);
                }
            }
            //init usedFriendAssist
            _baseInfo.usedFriendAssist.Clear();
            if(jBaseInfo[4] != null)
            {
                var usedFriendAssist = jBaseInfo[4].ToObject<JArray>();
                for (int i = 0; i < usedFriendAssist.Count; ++i)
                {
                    _baseInfo.usedFriendAssist.Add((int)usedFriendAssist[i]);
                }
            }
            //init usableskill
            _baseInfo.usableSkill.Clear();
            if(jBaseInfo[5] != null)
            {
                var usableSkill = jBaseInfo[5].ToObject<JArray>();
                for (int i = 0; i < usableSkill.Count; ++i)
                {
                    var id = (int)usableSkill[i];
                    //skip duplicate id
                    if (!_baseInfo.usableSkill.Contains(id))
                    {
                        _baseInfo.usableSkill.Add((int)usableSkill[i]);
                    }
                }
            }
            //init buffed attrs
            _baseInfo.buffedAttrs.Clear();
            if (jBaseInfo[6] != null)
            {
                // A non-object value at index 6 is dropped by the as cast, which leaves
                // buffedAttrs empty. Keys must parse as integers, or Convert.ToInt32 throws.
                var buffedAttrs = jBaseInfo[6] as JObject;
                if(buffedAttrs != null)
                {
                    foreach (var pair in buffedAttrs)
                    {
                        int key = Convert.ToInt32(pair.Key);
                        //skip duplicate key
                        if (!_baseInfo.buffedAttrs.ContainsKey(key))
                        {
                            _baseInfo.buffedAttrs.Add(key, (float)pair.Value);
                        }
                    }
                }
            }
            //init other
            _baseInfo.player = SingletonBase<Player>.Instance.PlayerCommonInfo.CharId;
      
            _baseInfo.mount = GetEquippedMountType();

            _baseInfo.backpackAssist = GetBackpackAssist();

            // skillBasePoint and baseAttrs are recomputed from the current equipment and
            // attributes on every base info update.
            _baseInfo.skillBasePoint = GetEquippedSkillPointTable();
            _baseInfo.baseAttrs = GetPlayerBaseAttrs();

            _baseInfo.equippedAssist = GetEquippedAssist();
        }

        /// <summary>
        /// Array layout: 0 result, 1 skill, 2 player strategy, 3 enemy strategy, 4 player damage
        /// list, 5 enemy damage list, 6 restraint, 7 attackEva list, 8 assist. enemy is copied from
        /// base info, so SetBaseInfo must run first, as AssistSelected does.
        /// </summary>
        private void SetPerformInfo(JArray jPerformInfo)
        {
            if(jPerformInfo == null)
            {
                Log.Error("get null json perform info data");
                return;
            }

            _performInfo.enemy          = _baseInfo.enemy;
            _performInfo.result         = (int)jPerformInfo[0];
            _performInfo.skill          = (int)jPerformInfo[1];
            _performInfo.playerStg      = (int)jPerformInfo[2];
            _performInfo.enemyStg       = (int)jPerformInfo[3];
            _performInfo.restraint      = (int)jPerformInfo[6];
            _performInfo.assist         = (int)jPerformInfo[8];

            _performInfo.playerDamage.Clear();
            if(jPerformInfo[4] != null)
            {
                var playerDamage = jPerformInfo[4].ToObject<JArray>();
                for (int i = 0; i < playerDamage.Count; ++i)
                {
                    _performInfo.playerDamage.Add((int)playerDamage[i]);
                }
            }

            _performInfo.enemyDamage.Clear();
            if(jPerformInfo[5] != null)
            {
                var enemyDamage = jPerformInfo[5].ToObject<JArray>();
                for (int i = 0; i < enemyDamage.Count; ++i)
                {
                    _performInfo.enemyDamage.Add((int)enemyDamage[i]);
                }
            }

            _performInfo.attackEva.Clear();
            if(jPerformInfo[7] != null)
            {
                var attackEva = jPerformInfo[7].ToObject<JArray>();
                for (int i = 0; i < attackEva.Count; ++i)
                {
                    _performInfo.attackEva.Add((int)attackEva[i]);
                }
            }

            _performInfo.player = SingletonBase<Player>.Instance.PlayerCommonInfo.CharId;
        }

        /// <summary>
        /// Array layout: 0 score, 1 rank, then 2 item amounts and 3 attribute amounts, each an
        /// object keyed by numeric id strings. enemy and result come from the base and perform info
        /// parsed earlier. Example: items {"2": 50, "7": 3} give money 50 and a single RewardItem
        /// with id 7 and amount 3.
        /// </summary>
        private void SetRewardInfo(JArray jRewardInfo)
        {
            if(jRewardInfo == null)
            {
                Log.Error("get null json reward info data");
                return;
            }

            _resultInfo.enemy = _baseInfo.enemy;
            _resultInfo.result = _performInfo.result;
            
            _resultInfo.score = (int)jRewardInfo[0];
            _resultInfo.rank = (int)jRewardInfo[1];
            // money restarts at zero because the loop below adds to it rather than assigning it.
            _resultInfo.money = 0;

            _resultInfo.item.Clear();
            if(jRewardInfo[2] != null)
            {
                var items = jRewardInfo[2] as JObject;
                if(items != null)
                {
                    foreach(var pair in items)
                    {
                        int key = Convert.ToInt32(pair.Key);
                        int amount = (int)pair.Value;
                        //skip money item, and calc money part values to res.money field
                        if (IsItemGold(key))
                        {
                            _resultInfo.money += amount;
                        }
                        else
                        {
                            var rewardItem = new RewardItem();
                            rewardItem.id = key;
                            rewardItem.amount = amount;
                            _resultInfo.item.Add(rewardItem);
                        }
                    }
                }
            }

            _resultInfo.attr.Clear();
            if(jRewardInfo[3] != null)
            {
                var attrs = jRewardInfo[3] as JObject;
                if(attrs != null)
                {
                    foreach(var pair in attrs)
                    {
                        int key = Convert.ToInt32(pair.Key);
                        int amount = (int)pair.Value;

                        var rewardAttr = new RewardAttr();
                        rewardAttr.id = key;
                        rewardAttr.amount = amount;
                        _resultInfo.attr.Add(rewardAttr);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the carry in equipment slot 8; a missing or empty slot gives mount type 0.
        /// </summary>
        private int GetEquippedMountType()
        {
            var carries = SingletonBase<Player>.Instance.PlayerBackpack.GetEquipmentCarries();
            const int kMount = 8;
            if(carries.ContainsKey(kMount) && carries[kMount] != null)
            {
                return carries[kMount].itemDesignData.mountType;
            }
            return 0;
        }
        /// <summary>
        /// Collects the ids of the backpack's battle aid items in list order.
        /// </summary>
        private List<int> GetBackpackAssist()
        {
            List<int> ret = new List<int>();
            var bpItems = SingletonBase<Player>.Instance.PlayerBackpack.GetBattleAidList();
            for (int i = 0; i < bpItems.Length; i++)
            {
                ret.Add(bpItems[i].id);
            }
            return ret;
        }

        /// <summary>
        /// Maps each occupied battle aid slot to its item id; empty slots are left out.
        /// </summary>
        private Dictionary<int, int> GetEquippedAssist()
        {
            Dictionary<int, int> ret = new Dictionary<int, int>();
            var carries = SingletonBase<Player>.Instance.PlayerBackpack.GetBattleAidCarries();
            foreach (var key in carries.Keys)
            {
                if (carries[key] != null)
                {
                    ret.Add(key, carries[key].id);
                }
            }
            return ret;
        }


        /// <summary>
        /// Maps each equipped item id, and then the current clothes id, to its level value. On a
        /// repeated id the first entry wins, so clothes that are also equipped keep the equipment
        /// value.
        /// </summary>
        private Dictionary<int, int> GetEquipmentCarriesAndClothes()
        {
            Dictionary<int, int> ret = new Dictionary<int, int>();

            var equipmentCarries = SingletonBase<Player>.Instance.PlayerBackpack.GetEquipmentCarries();
            foreach (var key in equipmentCarries.Keys)
            {
                if(equipmentCarries[key] != null)
                {
                    int carryItemId = equipmentCarries[key].id;
                    int carryItemExp = equipmentCarries[key].lv;
                    if (!ret.ContainsKey(carryItemId))
                    {
                        ret.Add(carryItemId, carryItemExp);
                    }
                }
            }
            int clothesItemId = SingletonBase<Player>.Instance.PlayerClothes.CurClothesItemId;
            int clothesItemExp = SingletonBase<Player>.Instance.PlayerClothes.GetClothesLevel(clothesItemId);
            if (!ret.ContainsKey(clothesItemId))
            {
                ret.Add(clothesItemId, clothesItemExp);
            }
            return ret;
        }

        /// <summary>
        /// Every table starts with group 1 at 100000 points, and refine abilities may add to that.
        /// </summary>
        private Dictionary<int, int> GetDefaultSkillPointTable()
        {
            return new Dictionary<int, int>() { { 1, 100000 } };
        }

        /// <summary>
        /// Sums skill points per group. For each equipped item or clothes with a refine group,
        /// every skill-type ability whose level is at or below the item's level adds v1 to its
        /// group. Example: an item at level 3 with skill abilities in group 1 at levels 2 and 5,
        /// each with v1 10, yields group 1 at 100010. If a design table is missing, it logs an
        /// error and returns only the default.
        /// </summary>
        public Dictionary<int, int> GetEquippedSkillPointTable()
        {
            var carries = GetEquipmentCarriesAndClothes();
            var ret = GetDefaultSkillPointTable();

            var itemTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
            if (itemTable == null)
            {
                Log.Error("Item design table missing");
                return ret;
            }

            var refineAbilityTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<RefineAbilityDesignTable>();
            if(refineAbilityTable == null)
            {
                Log.Error("Refine ability design table missing");
                return ret;
            }

            foreach(var id in carries.Keys)
            {
                // Items without design data, or whose refine group has no ability data, contribute
                // nothing.
                if(itemTable.GetDesignData(id) == null)
                {
                    continue;
                }
                var refineGroupId = itemTable.GetDesignData(id).refineGroup;

                if(refineAbilityTable.GetDesignData(refineGroupId) == null)
                {
                    continue;
                }
                int levelData = carries[id];
                var abilities = refineAbilityTable.GetDesignData(refineGroupId).abilities;
                for(int i = 0; i < abilities.Count; ++i)
                {
                    if(abilities[i].level > levelData)
                    {
                        continue;
                    }
                    if(abilities[i].type != RefineAbilityDesignData.AbilityType.skill)
                    {
                        continue;
                    }
                    var abilityGroup = abilities[i].group;
                    var abilityValue = abilities[i].v1;

                    if (ret.ContainsKey(abilityGroup))
                    {
                        ret[abilityGroup] += abilityValue;
                    }
                    else
                    {
                        ret.Add(abilityGroup, abilityValue);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Fills values for every BattleAttrType member and then every InvisibleAttrType member,
        /// keyed by their numeric values. Battle values are converted from int to float. If the two
        /// enums share a number, the battle attribute wins.
        /// </summary>
        private Dictionary<int, float> GetPlayerBaseAttrs()
        {
            Dictionary<int, float> ret = new Dictionary<int, float>();
            var battleAttrs = Enum.GetValues(typeof(BattleAttrType));
            foreach (BattleAttrType enumAttr in battleAttrs)
            {
                int value = SingletonBase<Player>.Instance.PlayerAttrs.GetBattleAttr(enumAttr);
                if(!ret.ContainsKey((int)enumAttr))
                {
                    ret.Add((int)enumAttr, (float)value);
                }
            }

            var invisibleAttrs = Enum.GetValues(typeof(InvisibleAttrType));
            foreach (InvisibleAttrType enumAttr in invisibleAttrs)
            {
                float value = SingletonBase<Player>.Instance.PlayerAttrs.GetInvisibleAttr(enumAttr);
                if (!ret.ContainsKey((int)enumAttr))
                {
                    ret.Add((int)enumAttr, value);
                }
            }
            return ret;
        }

        /// <summary>
        /// Results 1 and 17 keep the battle going; any other result ends it.
        /// </summary>
        private bool IsFinished(int result)
        {
            if (result != 17
             && result != 1)
            {
                return true;
            }
            return false;
        }

        private bool IsItemGold(int itemId)
        {
            // 2 - 金币
            if (itemId == 2)
            {
                return true;
            }
            return false;
        }

    }
}
