/*
 * Base backpack item with a type id, an amount and a fresh GUID string as its uid. Setting id runs
 * the OnIdChange hook, including from this constructor, so an override runs before a subclass
 * constructor body.
 */
using TitanUtil;
using System;

namespace Game.Backpack.Stash
{
	public class Item
	{
		private int _id;

		public Item(int iid, int amount)
		{
			id = iid;
			this.amount = amount;
			uid = Guid.NewGuid().ToString();
		}

		public int id
		{
			get
			{
				return _id;
			}
			private set
			{
				_id = value;
				OnIdChange();
			}
		}

		public int amount
		{
			get;
			protected set;
		}

		public string uid
		{
			get;
			private set;
		}

		/// <summary>
		/// Logs the ItemException message instead of throwing.
		/// </summary>
		protected void GetError(int no, params object[] args)
		{
			var ex = new ItemException(no, args);
			Log.Error(ex.ToString());
		}

		protected virtual void OnIdChange()
		{

		}
	}
}
