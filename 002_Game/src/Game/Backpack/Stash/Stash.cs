/*
 * Item store addressed by slot number, where IsInvalidSlot treats 1 to capacity as valid. Two maps
 * are kept in step, slot to item and item uid back to slot, so every insert and removal updates
 * both. Errors are logged through StashException rather than thrown.
 */
using System.Collections.Generic;
using TitanUtil;

namespace Game.Backpack.Stash
{
	public class Stash
	{
		public int _capacity;
		protected Dictionary<int, Item> _pool; // pool with sid - item
		protected Dictionary<string, int> _item_layout_uid; // retrieve sid by uid

		public Stash(int capacity)
		{
			this.capacity = capacity;
			_pool = new Dictionary<int, Item>();
			_item_layout_uid = new Dictionary<string, int>();
		}

		public int capacity
		{
			get
			{
				return _capacity;
			}
			private set
			{
				_capacity = value;
			}
		}

		public int count
		{
			get
			{
				return _pool.Count;
			}
		}

		protected void GetError(int no, params object[] args)
		{
			var ex = new StashException(no, args);
			Log.Error(ex.ToString());
		}

		protected bool IsInvalidCapacity(int capacity)
		{
			return capacity <= 0;
		}

		protected bool IsInvalidSlot(int sid)
		{
			return sid <= 0 || sid > capacity;
		}

		/// <summary>
		/// Replaces whatever occupies the slot. The item's uid must not already sit in another
		/// slot, because the uid map uses Add.
		/// </summary>
		protected void InsertItem(Item item, int sid)
		{
			RemoveItem(sid);
			_pool.Add(sid, item);
			_item_layout_uid.Add(item.uid, sid);
		}

		protected Item RemoveItem(int sid)
		{
			var item = GetBySid(sid);
			if (item != null)
			{
				_pool.Remove(sid);
				_item_layout_uid.Remove(item.uid);
			}
			return item;
		}

		public bool Insert(Item item, int sid)
		{
			if (item == null)
			{
				// Code 3 is the empty-item message.
				GetError(3, sid);
				return false;
			}
			InsertItem(item, sid);
			return true;
		}

		public bool Remove(int sid)
		{
			return RemoveItem(sid) != null;
		}

		/// <summary>
		/// Only grows: an equal or smaller capacity returns false, and a non-positive one also logs
		/// code 1.
		/// </summary>
		public bool Extend(int capacity)
		{
			if (IsInvalidCapacity(capacity))
			{
				GetError(1, capacity);
				return false;
			}
			if (capacity > this.capacity)
			{
				this.capacity = capacity;
				return true;
			}
			return false;
		}

		public void Clear()
		{
			_pool.Clear();
			_item_layout_uid.Clear();
		}

		public Item GetBySid(int sid)
		{
			Item item = null;
			if (_pool.ContainsKey(sid))
			{
				item = _pool[sid];
			}
			return item;
		}

		public bool IsFull()
		{
			return count >= capacity;
		}

		public bool IsOccupied(int sid)
		{
			return GetBySid(sid) != null;
		}

		public System.Collections.Generic.IEnumerable<Item> Iterate()
		{
			foreach (var item in _pool.Values)
			{
				yield return item;
			}
		}

		/// <summary>
		/// Returns 0 for an unknown uid, which is never a valid slot.
		/// </summary>
		public int Slot(string item_uid)
		{
			int sid = 0;
			if (_item_layout_uid.ContainsKey(item_uid))
			{
				sid = _item_layout_uid[item_uid];
			}
			return sid;
		}
	}
}
