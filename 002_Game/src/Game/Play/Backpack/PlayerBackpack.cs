/*
 * Holds the player's item stashes keyed by BackpackType and answers queries over them: capacity
 * and count, filtered item lists, carried items, item counts by design id, and attribute bonuses
 * summed over carried equipment. Stashes are read and written through a private indexer that
 * returns null for a type not yet stored. The RPC half of this partial class fills them from
 * server replies and drains their buffered lock, carry and trash entries into requests. Local
 * lock, carry and trash edits are passed to the stash with a trailing true argument, and
 * EquipmentCost is kept up to date by OnEquipmentCarryChange, which the reply handlers call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Game.Common;
using Game.Core.Common;
using Game.Core.Form;
using Game.Form.Table;
using Game.Form.Row;
using Game.Play.Attrs;
using Game.Play.Backpack.Event;
using Game.Backpack;
using Game.Backpack.Stash;
using Game.Core.Async;
using JA = Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Game.Play.Backpack
{
    public partial class PlayerBackpack
	{
		const Int32 RPC_ARRAY_LIMIT = 31; // RPC最多支持31个长整数数组

        /// <summary>
        /// Event ids on which server-pushed backpack notices are dispatched.
        /// </summary>
        private enum _EventRouteType
        {
            Global = PlayerBackpackEvent.BACKPACK_UPDATE,
        }
        
        /*********************************** Member value ************************************/
        public Core.Event.EventDispatcher<PlayerBackpackEvent> Event;
        /// <summary>
        /// Maps each backpack type to its stash. The RPC handlers replace or update entries, and a
        /// type not yet received has no key at all.
        /// </summary>
        public Dictionary<BackpackType, VrStash> _backpacks;
        /// <summary>
        /// Sum of the design cost of every carried equipment item; only OnEquipmentCarryChange
        /// writes it.
        /// </summary>
        private int _equipmentCost;
        /// <summary>
        /// Per-op-id text buffers for backpack dumps that arrive in pieces. An entry lives from the
        /// first piece until the piece flagged as last.
        /// </summary>
        Dictionary<UInt64, StringBuilder> _package_strarg;

        /*********************************** Member function ************************************/
        public PlayerBackpack()
        {
            _package_strarg = new Dictionary<ulong, StringBuilder>();
            Event = new Core.Event.EventDispatcher<PlayerBackpackEvent>();
            _backpacks = new Dictionary<BackpackType, VrStash>();
        }


        //bpType 取值(BackpackType)
        private VrStash this[BackpackType bpType]
        {
            get
            {
                // Returns null instead of throwing when the type has no stash, so callers check
                // for null before use.
                VrStash bp = null;
                if (_backpacks.ContainsKey(bpType))
                {
                    bp = _backpacks[bpType];
                }
                return bp;
            }
            set
            {
                // Adds or overwrites, so when a type is assigned twice only the latest stash is
                // kept.
                VrStash bp = value;
                if (!_backpacks.ContainsKey(bpType))
                {
                    _backpacks.Add(bpType, bp);
                }
                else
                {
                    _backpacks[bpType] = bp;
                }
            }
        }


        //装备背包总容量
        public int EquipmentCapacity
        {
            get { VrStash bp = this[BackpackType.Equipment]; return bp == null ? 0 : bp.capacity; }
        }

        //装备背包当前数量
        public int EquipmentCount
        {
            get { VrStash bp = this[BackpackType.Equipment]; return bp == null ? 0 : bp.count; }
        }

        public int EquipmentCost
        {
            get {	return _equipmentCost;	}
            private set{	_equipmentCost = value;	}
        }

        //装备背包是否已满
        public bool EquipmentIsFull()
        {
            // Like the capacity and count getters, a missing equipment stash reads as not full.
            VrStash bp = this[BackpackType.Equipment];
            return bp != null && bp.IsFull();
        }

        //装备背包内物品列表
        public BPItemInfos GetEquipmentList()
        {
            return GetBPItemInfos(this[BackpackType.Equipment], null);
        }

        //获取装备背包列表
        public BPItemInfos GetEquipmentList(ItemType itemType)
        {
            // Wraps the single type in a filter set for GetBPItemInfos.
            Dictionary<ItemType, bool> itemTypes = new Dictionary<ItemType, bool>() { { itemType, true } };
            return GetBPItemInfos(this[BackpackType.Equipment], itemTypes);
        }

        //装备装备列表
        public Dictionary<int, VrItem> GetEquipmentCarries()
        {
            VrStash bp = this[BackpackType.Equipment];
            // A missing stash yields an empty map, so callers can iterate without a null check.
            if (bp == null) return new Dictionary<int, VrItem>();
            return bp.GetCarriesItem();
        }

        // 计算装备带来的属性
        private void OnEquipmentCarryChange()
        {
            // The cost is rebuilt from zero on every call instead of being adjusted, so it follows
            // the current carries. Each value in carries is looked up as a sid, items not found
            // are skipped, and the Equipment stash is expected to exist.
            EquipmentCost = 0;
            VrStash bp = this[BackpackType.Equipment];

            foreach (var slot in bp.carries.Keys)
            {
                VrItem item = bp.GetBySid(bp.carries[slot]) as VrItem;
                if (item == null) continue;
                EquipmentCost += item.itemDesignData.cost;
            }
        }

        //attrID使用BattleAttrType(1~4)
        public int GetEquipmentAttrAddition(int attrID)
        {
            int value = 0;
            // Base stats are added only when attrID is a defined BattleAttrType, while ability
            // bonuses are added for any attrID. Example: two carried items with attack 10 and 5,
            // whose abilities add 2 each, give 10 + 2 + 5 + 2 = 19 for Attack.
            Boolean isBattleAttrType = System.Enum.IsDefined(typeof(BattleAttrType), attrID);

            var dict = GetEquipmentCarries();
            if (dict == null) return value;
            foreach (var sid in dict.Keys)
            {
                VrItem item = dict[sid];
                if (item == null) continue;

                if (isBattleAttrType)
                {
                    switch ((BattleAttrType)attrID)
                    {
                        case BattleAttrType.Attack: value += item.attack; break;
                        case BattleAttrType.Precision: value += item.precision; break;
                        case BattleAttrType.Dodge: value += item.dodge; break;
                        case BattleAttrType.Luck: value += item.luck; break;
                        default: break;
                    }
                }

                if (item.abilityDesignData != null)
                {
                    value += item.abilityDesignData.GetAttrAddition(item.lv, attrID);
                }                
            }
            return value;
        }

        //attrID使用BattleAttrType(1~4)
        public float GetEquipmentAttrMultiplication(int attrID)
        {
            // Multipliers from carried items are summed, not compounded, and 1 is added at the
            // end. Bonuses of 0.1 and 0.05 give 1.15, and no carried items give 1.0.
            float value = 0;
            var dict = GetEquipmentCarries();
            if (dict == null) return value;
            foreach (var sid in dict.Keys)
            {
                VrItem item = dict[sid];
                if (item == null) continue;
                if (item.abilityDesignData != null)
                {
                    value += item.abilityDesignData.GetAttrMultiplication(item.lv, attrID);
                }
            }
            return 1.0f + value;
        }

        //改变物品锁定状态
        public void ChagneEquipmentLock(VrItem item, bool isLock)
        {
            VrStash bp = this[BackpackType.Equipment];
            if (bp == null) return;
            // The item is located by uid and changed by slot; the trailing true argument is passed
            // through to the stash.
            int slot = bp.Slot(item.uid);
            bp.ChangeLock(slot, isLock, true);
        }

        //改变物品携带状态
        public void ChagneEquipmentCarry(VrItem item, int carryIdx, bool isCarry)
        {
            VrStash bp = this[BackpackType.Equipment];
            if (bp == null) return;
            // A null item is passed on as slot 0.
            int slot = item == null ? 0 : bp.Slot(item.uid);
            bp.ChangeCarries(carryIdx, isCarry, slot, true);
            //添加刷新模块人物属性
            SingletonBase<Player>.Instance.PlayerAttrs.UpdateAdditionalAttr();
        }

        //丢弃物品
        public void ThrowTrashEquipment(VrItem item)
        {
            VrStash bp = this[BackpackType.Equipment];
            if (bp == null) return;
            // A null item maps to slot 0 here as well.
            int slot = item == null ? 0 : bp.Slot(item.uid);
            bp.ThrowTrash(slot);
        }

        public BPItemInfos GetBattleAidList()
        {
            return GetBPItemInfos(this[BackpackType.BattleAid], null);
        }

        public Dictionary<int, VrItem> GetBattleAidCarries()
        {
            VrStash bp = this[BackpackType.BattleAid];
            if (bp == null) return new Dictionary<int, VrItem>();
            return bp.GetCarriesItem();
        }
        
        //改变物品携带状态
        public void ChagneBattleAidCarry(VrItem item, int carryIdx, bool isCarry)
        {
            VrStash bp = this[BackpackType.BattleAid];
            if (bp == null) return;
            int slot = item == null ? 0 : bp.Slot(item.uid);
            // Unlike the equipment version, no player attribute refresh follows.
            bp.ChangeCarries(carryIdx, isCarry, slot, true);
        }


        public BPItemInfos GetElseItemList(ItemType itemType)
        {
            Dictionary<ItemType, bool> itemTypes = new Dictionary<ItemType, bool>() { { itemType, true } };
            return GetBPItemInfos(this[BackpackType.ElseItem], itemTypes);
        }

        public BPItemInfos GetElseItemList(ItemType[] types)
        {
            // A null or empty array returns every item, not none.
            if (types == null || types.Length == 0)
                return GetBPItemInfos(this[BackpackType.ElseItem], null);

            Dictionary<ItemType, bool> itemTypes = new Dictionary<ItemType, bool>();
            for(int i = 0; i < types.Length; i ++)
            {
                // Dictionary.Add throws on a repeated type, so the entries in types must be
                // distinct.
                itemTypes.Add(types[i], true);
            }

            return GetBPItemInfos(this[BackpackType.ElseItem], itemTypes);
        }

        private BPItemInfos GetBPItemInfos(VrStash backpack, Dictionary<ItemType, bool> itemTypes)
        {
            // An empty or null filter means every item with design data is kept.
            Boolean isAllItem = itemTypes == null || itemTypes.Count == 0;
            List<VrItem> itemList = new List<VrItem>();
            // A missing stash returns null rather than an empty BPItemInfos.
            if (backpack == null) return null;
            foreach (VrItem item in backpack.Iterate())
            {
                // Items without design data cannot be typed, so they are left out even when no
                // filter applies.
                if (item.itemDesignData == null)
                    continue;
                ItemType itemType = (ItemType)item.itemDesignData.type;
                if(isAllItem || itemTypes.ContainsKey(itemType))
                {
                    itemList.Add(item);
                }
            }
            return new BPItemInfos(itemList.ToArray());
        }
		
		public Int32 GetItemCount(Int32 itemID)
		{
            // 默认返回0
            Int32 count = 0;
			
			//	Judge if the item exist in the Item Designed Table
			ItemDesignTable itemTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ItemDesignTable>();
			// An id missing from the design table, or a missing table, gives 0 without touching
			// any stash.
			Boolean itemExist = itemTable!=null && itemTable.IsIDExist(itemID);
			if(!itemExist)
			{
				return count;
			}
			
			//	Get the item design data by ID
			ItemDesignData itemData = itemTable.GetDesignData(itemID);
            
            VrStash bp = null;
			//	Search the Backpack
            switch (itemData.type)
            {
                // The design type picks the stash to count in: gear types use Equipment, event,
                // potion, interaction and consume types use ElseItem, and battle aids use
                // BattleAid. Any other type leaves bp null, and the count stays 0.
                case (Int32)ItemType.Weapon:
                case (Int32)ItemType.Armor:
                case (Int32)ItemType.Decoration:
                case (Int32)ItemType.Mount:
                    {
                        bp = this[BackpackType.Equipment];
                        break;
                    }


                case (Int32)ItemType.Event:
                case (Int32)ItemType.Potion:
                case (Int32)ItemType.Interaction:
                case (Int32)ItemType.Consume:
                    {
                        bp = this[BackpackType.ElseItem];
                        break;
                    }

                case (Int32)ItemType.BattleAid:
                    {
                        bp = this[BackpackType.BattleAid];
                        break;
                    }
            }
            
            if (bp != null)
            {
                count = bp.GetAmountByIID(itemID);
             }

			return count;
		}

        // 根据物品类型 获取背包物品
        public List<VrItem> GetItemListByCase(ItemCase itemCase)
        {
            VrStash bp = null;
            List<VrItem> itemList = new List<VrItem>();
            // Walks every defined BackpackType and skips those with no stash, so results are
            // ordered by backpack type and then by each stash's iteration order.
            foreach (BackpackType bpType in System.Enum.GetValues(typeof(BackpackType)))
            {
                bp = this[bpType];
                if (bp == null) continue;
                foreach (VrItem item in bp.Iterate())
                {
            
                    // Items without design data have no case and are skipped.
                    if (item.itemDesignData == null)
                        continue;
                    ItemCase dataCase = (ItemCase)item.itemDesignData.itemCase;
                    if (dataCase == itemCase)
                    {
                        itemList.Add(item);
                    }
                }
            }
            return itemList;
        }

	}
}
