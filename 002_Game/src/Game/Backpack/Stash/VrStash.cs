/*
 * Keeps the equipped-slot map for stash items and records equip, lock and discard changes in three
 * buffers keyed by sid. Callers pass buffer=true to ChangeCarries or ChangeLock to log a change,
 * while ThrowTrash always logs. Opposite changes to the same item cancel out in the buffer. Each
 * Push method drains its buffer, returning the records and emptying it, so each change is handed
 * out once.
 */
using System.Collections.Generic;

namespace Game.Backpack.Stash
{
    public class VrStash : Stash
    {
        public VrStash(int capacity)
            : base(capacity)
        {
            // Starts empty; slots appear only once ChangeCarries touches them, and a value of 0
            // marks an empty slot.
            carries = new Dictionary<int, int>();
        }
        /// <summary>
        /// 道具欄編號對應存放道具sid
        /// </summary>
        public Dictionary<int, int> carries { get; private set; }

        /// <summary>
        /// Pending equip changes, one record per sid holding its latest slot and state.
        /// </summary>
        private Dictionary<int, BufferCarryItem> _bufferCarryItemLayerSid = new Dictionary<int, BufferCarryItem>();

        /// <summary>
        /// Pending lock changes, one record per sid.
        /// </summary>
        private Dictionary<int, BufferLockItem> _bufferLockItemLayerSid = new Dictionary<int, BufferLockItem>();

        /// <summary>
        /// Set of discarded sids; the bool value is never read.
        /// </summary>
        private Dictionary<int, bool> _bufferTrashItemLayerSid = new Dictionary<int, bool>();

        /// <summary>
        /// If a record exists with the opposite state, the two changes cancel and the record is
        /// dropped; for example, lock then unlock of sid 9 leaves nothing. A repeat of the same
        /// state keeps the record.
        /// </summary>
        private void UpdateBufferLockItem(int sid, bool isLock)
        {
            BufferLockItem lockItem = null;
            if (_bufferLockItemLayerSid.ContainsKey(sid))
            {
                lockItem = _bufferLockItemLayerSid[sid];
                if (lockItem.isLock != isLock)
                {
                    _bufferLockItemLayerSid.Remove(sid);
                    return;
                }

                lockItem.isLock = isLock;
                _bufferLockItemLayerSid[sid] = lockItem;
            }
            else
            {
                lockItem = new BufferLockItem() { sid = sid, isLock = isLock };
                _bufferLockItemLayerSid.Add(sid, lockItem);
            }
        }

        /// <summary>
        /// A record is dropped only when the new change is for the same slot with the opposite
        /// state, such as equip then unequip in slot 2. A change in a different slot overwrites the
        /// record with the latest slot and state.
        /// </summary>
        private void UpdateBufferCarryItem(int sid, int carryIdx, bool isCarry)
        {
            BufferCarryItem carryItem = null;
            if (_bufferCarryItemLayerSid.ContainsKey(sid))
            {
                carryItem = _bufferCarryItemLayerSid[sid];
                if (carryItem.carryIdx == carryIdx && carryItem.isCarry != isCarry)
                {
                    _bufferCarryItemLayerSid.Remove(sid);
                    return;
                }

                carryItem.carryIdx = carryIdx;
                carryItem.isCarry = isCarry;
                _bufferCarryItemLayerSid[sid] = carryItem;
            }
            else
            {
                carryItem = new BufferCarryItem() { sid = sid, carryIdx = carryIdx, isCarry = isCarry };
                _bufferCarryItemLayerSid.Add(sid, carryItem);
            }
        }

        /// <summary>
        /// Puts sid into slot carryIdx, or empties the slot when isCarry is false. The previous
        /// occupant is unequipped, and the new item is cleared from every other slot so it sits in
        /// one slot at most. Example: slot 2 holds 5 and slot 4 holds 7; ChangeCarries(2, true, 7)
        /// leaves slot 2 = 7 and slot 4 = 0, with item 5 unequipped and item 7 equipped.
        /// </summary>
        public void ChangeCarries(int carryIdx, bool isCarry, int sid, bool buffer = false)
        {
            if (!isCarry)
            {
                // Forcing 0 empties the slot and skips the equip branch below.
                sid = 0;
            }

            int oldSid = 0;
            VrItem item = null;
            if (carries.ContainsKey(carryIdx))
            {
                oldSid = carries[carryIdx];
                carries[carryIdx] = sid;
            }
            else
            {
                carries.Add(carryIdx, sid);
            }

            if (oldSid != 0)
            {
                item = GetBySid(oldSid) as VrItem;
                item.isCarry = false;
                if (buffer)
                {
                    UpdateBufferCarryItem(oldSid, carryIdx, item.isCarry);
                }
            }
            if (sid != 0)
            {
                item = GetBySid(sid) as VrItem;
                item.isCarry = true;

                // Walks a copy of the keys because carries is written inside the loop.
                List<int> keyList = new List<int>(carries.Keys);
                for (int k = 0; k < keyList.Count; k++)
                {
                    int key = keyList[k];
                    if (key != carryIdx && carries[key] == sid)
                    {
                        carries[key] = 0;
                    }
                }

                if (buffer)
                {
                    UpdateBufferCarryItem(sid, carryIdx, item.isCarry);
                }
            }
        }

        public void ClearCarries()
        {
            carries.Clear();
        }

        public void ChangeLock(int sid, bool isLock, bool buffer = false)
        {
            VrItem item = GetBySid(sid) as VrItem;
            item.locked = isLock;
            if (buffer)
            {
                UpdateBufferLockItem(sid, isLock);
            }
        }

        /// <summary>
        /// Removes the item from the stash, blanks every slot that held it, and queues its sid for
        /// discard once; sids that are not VrItems in the stash are ignored.
        /// </summary>
        public void ThrowTrash(int sid)
        {
            VrItem item = GetBySid(sid) as VrItem;
            if (item == null)
            {
                return;
            }

            Remove(sid);
            List<int> keyList = new List<int>(carries.Keys);
            for (int k = 0; k < keyList.Count; k++)
            {
                int key = keyList[k];
                if (carries[key] == sid)
                {
                    carries[key] = 0;
                }
            }
            if (!_bufferTrashItemLayerSid.ContainsKey(sid))
            {
                _bufferTrashItemLayerSid.Add(sid, true);
            }
        }

        /// <summary>
        /// Returns pending lock records and clears the buffer; a second call with no new changes
        /// returns an empty array.
        /// </summary>
        public BufferLockItem[] PushBufferLockItem()
        {
            List<BufferLockItem> list = new List<BufferLockItem>();
            foreach (int sid in _bufferLockItemLayerSid.Keys)
            {
                list.Add(_bufferLockItemLayerSid[sid]);
            }
            _bufferLockItemLayerSid.Clear();
            return list.ToArray();
        }

        /// <summary>
        /// Drains equip records the same way PushBufferLockItem drains lock records.
        /// </summary>
        public BufferCarryItem[] PushBufferCarryItem()
        {
            List<BufferCarryItem> list = new List<BufferCarryItem>();
            foreach (int sid in _bufferCarryItemLayerSid.Keys)
            {
                list.Add(_bufferCarryItemLayerSid[sid]);
            }
            _bufferCarryItemLayerSid.Clear();
            return list.ToArray();
        }

        /// <summary>
        /// Returns the discarded sids and clears the set.
        /// </summary>
        public int[] PushBufferTrashItem()
        {
            List<int> list = new List<int>(_bufferTrashItemLayerSid.Keys);
            _bufferTrashItemLayerSid.Clear();
            return list.ToArray();
        }

        /// <summary>
        /// Buffered equip change: which item, which slot, and whether it ended up equipped.
        /// </summary>
        public class BufferCarryItem
        {
            public int sid;
            public int carryIdx;
            public bool isCarry;
        }

        public class BufferLockItem
        {
            public int sid;
            public bool isLock;
        }

        /// <summary>
        /// Sums amounts over every stack with this item id, so split stacks are counted together.
        /// </summary>
        public int GetAmountByIID(int iid)
        {
            int amount = 0;
            foreach (int key in _pool.Keys)
            {
                Item item = _pool[key];
                if (item.id != iid)
                {
                    continue;
                }
                amount += item.amount;
            }
            return amount;
        }

        /// <summary>
        /// Lazily yields pool items whose design type matches; the foreach casts each pool value to
        /// VrItem.
        /// </summary>
        public IEnumerable<VrItem> Iterate(ItemType iType)
        {
            foreach (VrItem item in _pool.Values)
            {
                if (item.itemDesignData.type == (int)iType)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// 取得該裝備欄位的VrItem
        /// </summary>
        /// <param name="baseZero">true採0編號，否則採1編號</param>
        public Dictionary<int, VrItem> GetCarriesItem(bool baseZero = false)
        {
            // Keys in carries count from 1 here: baseZero shifts each key by -1, so slot 1 becomes
            // 0.
            Dictionary<int, VrItem> carryDic = new Dictionary<int, VrItem>();
            foreach (int carryIdx in carries.Keys)
            {
                VrItem item = GetBySid(carries[carryIdx]) as VrItem;
                carryDic.Add(carryIdx + (baseZero ? -1 : 0), item);
            }
            return carryDic;
        }
    }
}
