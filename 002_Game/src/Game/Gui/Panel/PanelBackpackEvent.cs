using Game.Backpack;
using Game.Backpack.Stash;
using Game.Core.Event;
using System;

namespace Game.Gui.Panel
{
	/// <summary>
	/// 背包子面板事件对象
	/// </summary>
	public class PanelBackpackEvent : EventBase
	{
		/// <summary>
		/// Type ids share one dispatcher; equipment uses 17-20 and battle aids 33-34.
		/// </summary>
		public const int BACK_HOME = 1;							// 返回家园

		public const int SWITCH_REFINE = 2;						// 切换到 强化 子标签 - 背包的所有子面板都能发送

		public const int EQUIPMENT_CARRY_CHANGE = 17;			// 装备携带 状态 发生变化 - 背包的所有子面板都能发送
		public const int EQUIPMENT_LOCK_CHANGE = 18;			// 装备解锁 状态 发生变化 - 背包的所有子面板都能发送
		public const int EQUIPMENT_THROW_TRASH = 19;			// 装备丢弃
		public const int EQUIPMENT_PUSH_BUFFER = 20;			// 装备面板保存数据到 PlayerBackpack

		public const int BATTLEAID_CARRY_CHANGE = 33;			// 战斗辅助道具携带状态发生变化 - 背包的所有子面板都能发送
		public const int BATTLEAID_PUSH_BUFFER = 34;			// 战斗辅助道具面板保存数据到 PlayerBackpack

		/// <summary>装备携带事件信息</summary>
		public class EquipmentCarryChange
		{
			/// <summary>物件实例 TopItem.btnItem</summary>
			public VrItem item;

			/// <summary>物件装备携带对象（状态机载体）</summary>
			public ItemType itemType;

			/// <summary>状态机状态</summary>
			public bool isCarry;

			/// <summary>附带参数</summary>
			public object[] args;

			/// <summary>
			/// 回调转发给 上一级（携带回调处理函数）
			/// </summary>
			public Action<VrItem, ItemType, bool, object[]> cb;
		}
		/// <summary>装备解锁事件信息</summary>
		public class EquipmentLockChange
		{
			/// <summary>物件实例 TopItem.btnItem</summary>
			public VrItem item;

			/// <summary>物件解锁状态</summary>
			public bool isLock;

			/// <summary>
			/// 回调转发给 上一级（携带回调处理函数）
			/// </summary>
			public Action<VrItem, bool> cb;
		}
		/// <summary>装备丢弃事件信息</summary>
		public class EquipmentThrowTrash
		{
			/// <summary>物件实例 TopItem.btnItem</summary>
			public VrItem item;

			/// <summary>
			/// 回调转发给 上一级（携带回调处理函数）
			/// </summary>
			public Action<VrItem> cb;
		}

		/// <summary>战斗辅助道具携带事件信息</summary>
		public class BattleAidCarryChange
		{
			/// <summary>物件实例 TopItem.btnItem</summary>
			public VrItem item;

			/// <summary>物件携带索引</summary>
			public int carryIdx;

			/// <summary>物件状态</summary>
			public bool isCarry;

			/// <summary>附带参数</summary>
			public object[] args;

			/// <summary>
			/// 回调转发给 上一级（携带回调处理函数）
			/// </summary>
			public Action<VrItem, int, bool, object[]> cb;
		}

		/// <summary>推送缓冲区事件信息</summary>
		public class PushBuffer
		{
			/// <summary>
			/// 回调转发给 上一级（携带回调处理函数）
			/// </summary>
			public Action cb;
		}

		/// <summary>
		/// Payload is one of the nested classes below; listeners cast it by event type.
		/// </summary>
		private object _eventData;

		public PanelBackpackEvent(object data)
		{
			this._eventData = data;
		}

		/// <summary>事件对象</summary>
		public object data
		{
			get { return this._eventData; }
		}
	}
}
