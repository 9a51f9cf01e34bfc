/*
 * Runs the battle-aid tab of the backpack: the scroll view lists the player's battle-aid items and
 * a fixed row of carry slots shows what is carried. Dragging an item highlights a slot, and
 * dropping it or removing a slot's item dispatches BATTLEAID_CARRY_CHANGE with a reply callback.
 * Slots only change when that reply arrives, through SwitchCarryItem. Slot array positions start
 * at 0 while carry indices start at 1. On exit it dispatches BATTLEAID_PUSH_BUFFER and becomes
 * ReadyToExit only when the handler calls back.
 */
using System.Collections.Generic;
using Game.Backpack.Stash;
using Game.Gui.Panel;
using UnityEngine;

namespace Game.Backpack
{
	/// <summary>
	/// 背包子界面 | 战斗辅助道具
	/// </summary>
	public sealed class PanelBackpackBattleAid : BPSubPanelBase
	{
		[SerializeField]
		private BPUICarryItem[] carrySprs;				// 携带区域的精灵
		[SerializeField]
		private BPUIScrollView itemScrollView;			// 滚筒区域对象
		[SerializeField]
		private UIDragDropRoot dragDropRoot;            // 进行拖拽UI的根节点

		/// <summary>
		/// Reverse lookup from a slot component to its array position, used when a slot or a drop
		/// surface is reported by an event.
		/// </summary>
		private Dictionary<BPUICarryItem, int> _carryLayerCarrySpr;		// 携带道具的精灵对象表 CarryItem <-> index

		#region 基类的实现
		/// <summary>
		/// Builds the slot lookup and listens for each slot's REMOVE event. Listens to the scroll
		/// view so that a move drives highlighting and a drop requests a carry change.
		/// </summary>
		protected override void OnInit()
		{
			this._carryLayerCarrySpr = new Dictionary<BPUICarryItem, int>();
			for (int i = 0; i < this.carrySprs.Length; i++)
			{
				this._carryLayerCarrySpr.Add(this.carrySprs[i], i);
				this.carrySprs[i].Event.AddListener(
					(int)BPUICarryItemEvent.REMOVE,
					OnCarryRemove
				);
			}

			this.itemScrollView.Event.AddListener((int)BPUIScrollViewEvent.ITEM_MOVE, OnItemBtnMove);
			this.itemScrollView.Event.AddListener((int)BPUIScrollViewEvent.ITEM_DROP, OnItemBtnDrop);

			// 默认隐藏所有通用物件
			BPUICommonObject[] cmnObjs = this.GetComponentsInChildren<BPUICommonObject>(true);
			for (int i = 0; i < cmnObjs.Length; i++)
			{
				cmnObjs[i].gameObject.SetActive(false);
			}
		}
		protected override void OnUnInit()
		{
			this._carryLayerCarrySpr.Clear();
			this._carryLayerCarrySpr = null;

			this.itemScrollView.Event.RemoveListener((int)BPUIScrollViewEvent.ITEM_MOVE, OnItemBtnMove);
			this.itemScrollView.Event.RemoveListener((int)BPUIScrollViewEvent.ITEM_DROP, OnItemBtnDrop);
		}
		protected override void OnEnter()
		{
			this.InitUI();
		}
		/// <summary>
		/// The state change is deferred until whoever handles the push event calls cb.
		/// PanelBackpack's tab coroutine polls for ReadyToExit, so the tab switch waits until that
		/// call.
		/// </summary>
		protected override void OnBeforeExit()
		{
			System.Action cb = delegate
			{
				this.state = State.ReadyToExit;
			};

			PanelBackpackEvent.PushBuffer evtData = new PanelBackpackEvent.PushBuffer
			{
				cb = cb,
			};
			this.Event.Dispatch(PanelBackpackEvent.BATTLEAID_PUSH_BUFFER, new PanelBackpackEvent(evtData));
		}
		#endregion

		/// <summary>
		/// When the app pauses mid-drag, any drag icons left under the drag root are destroyed and
		/// all slot highlights are cleared, so no stale drag visuals remain on resume.
		/// </summary>
		void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus == true)
			{
				if (this.dragDropRoot != null)
				{
					// 清除根节点子游戏对象
					NGUITools.DestroyChildren(this.dragDropRoot.gameObject.transform);
				}

				for (int i = 0; i < this.carrySprs.Length; i++)
				{
					if (this.carrySprs[i] == null)
					{
						continue;
					}
					this.carrySprs[i].SetLight(false);
				}
			}
		}

		#region UI有关
		/// <summary>
		/// Carries are keyed by carry index, so array slot i reads key i + 1. A slot with no entry
		/// keeps whatever sourceItem it already had.
		/// </summary>
		void InitUI()
		{
			if (playerBackpack == null)
			{
				return;
			}
			this.itemScrollView.DataBind(this.playerBackpack.GetBattleAidList());
			Dictionary<int, VrItem> carries = this.playerBackpack.GetBattleAidCarries();
			for (int i = 0; i < this.carrySprs.Length; i++)
			{
				int carryIdx = this.ArrIdxToCarryIdx(i);
				if (carries.ContainsKey(carryIdx))
				{
					this.carrySprs[i].sourceItem = carries[carryIdx];
				}
			}
		}

		/// <summary>
		/// Example: array slot 0 is carry index 1 and slot 2 is carry index 3.
		/// </summary>
		private int ArrIdxToCarryIdx(int arrIdx)
		{
			return arrIdx + 1;
		}
		private int CarryIdxToArrIdx(int carryIdx)
		{
			return carryIdx - 1;
		}

		/// <summary>
		/// A slot not in the lookup yields array index -1, which maps to carry index 0. Callers
		/// treat any result &lt;= 0 as "not a slot".
		/// </summary>
		private int GetCarryIdxByCarryItem(BPUICarryItem carryItem)
		{
			int arrIdx = -1;
			if (this._carryLayerCarrySpr.ContainsKey(carryItem))
			{
				arrIdx = this._carryLayerCarrySpr[carryItem];
			}
			return this.ArrIdxToCarryIdx(arrIdx);
		}

		/// <summary>
		/// Passing -1 clears every highlight because no array index equals it.
		/// </summary>
		void HighLightCarrySpr(int idx)
		{
			for (int i = 0; i < this.carrySprs.Length; i++)
			{
				if (this.carrySprs[i] == null)
				{
					continue;
				}
				this.carrySprs[i].SetLight(i == idx);
			}
		}

		/// <summary>
		/// First empties any slot already holding an item with the same uid, so an item sits in one
		/// slot only. A null item skips that pass and just empties the target. The target then
		/// tweens in from carryItemPos.
		/// </summary>
		void SwitchCarryItem(int arrIdx, VrItem item, Vector3 carryItemPos)
		{
			if (arrIdx < 0 || arrIdx >= this.carrySprs.Length)
			{
				return;
			}

			for (int i = 0; i < this.carrySprs.Length; i++)
			{
				if (this.carrySprs[i].sourceItem == null || item == null)
				{
					continue;
				}
				if (this.carrySprs[i].sourceItem.uid != item.uid)
				{
					continue;
				}

				// 将前面已经携带了的角色 设置为 null
				this.carrySprs[i].sourceItem = null;
			}

			// 为携带区域的目标精灵赋值
			this.carrySprs[arrIdx].sourceItem = item;

			// Switch 下 TopItem 从 拖拽状态 到 携带目标状态
			this.carrySprs[arrIdx].TweenPositionFrom(carryItemPos);
		}
		#endregion

		#region 在Role层(PanelBackpack控制器)接收事件
		/// <summary>
		/// The slot under the drag icon wins. Otherwise the first empty slot is highlighted,
		/// matching where OnItemBtnDrop would place the item. If every slot is full, idx stays -1
		/// and all highlights clear.
		/// </summary>
		void OnItemBtnMove(BPUIScrollViewEvent evt)
		{
			GameObject dragItem = evt.dragIcon;
			if (dragItem == null)
			{
				return;
			}

			int idx = -1;
			for (int i = 0; i < this.carrySprs.Length; i++)
			{
				BPUICarryItem carrySpr = this.carrySprs[i];
				if (carrySpr.IsTriggerEnter(dragItem.transform, true))
				{
					idx = i;
					break;
				}
			}

			if (idx == -1)
			{
				// 没有作用到 任意一个携带区域
				for (int i = 0; i < this.carrySprs.Length; i++)
				{
					if (this.carrySprs[i].sourceItem == null) // 这里应该优先轮询空的
					{
						idx = i;
						break;
					}
				}
			}

			this.HighLightCarrySpr(idx);
		}
		/// <summary>
		/// A drop surface without a BPUICarryItem gives null and nothing happens. With no surface,
		/// the first empty slot is used: if slot 0 is full and slot 1 empty, carry index 2 is
		/// requested.
		/// </summary>
		void OnItemBtnDrop(BPUIScrollViewEvent evt)
		{
			this.HighLightCarrySpr(-1);
			BPMoveItem moveItem = evt.target;
			BPUICarryItem carrySpr = null;
			if (evt.dropSurface != null)
			{
				carrySpr = evt.dropSurface.GetComponent<BPUICarryItem>();
			}
			else
			{
				//	策划规范 把物件掉到手套上 如果不满足轮询寻找第一个空位置
				for (int i = 0; i < this.carrySprs.Length; i++)
				{
					if (this.carrySprs[i].sourceItem == null) // 这里应该优先轮询空的
					{
						carrySpr = this.carrySprs[i];
						break;
					}
				}
			}

			if (carrySpr == null)
			{
				// 不能携带
				return;
			}

			int carryIdx = this.GetCarryIdxByCarryItem(carrySpr);
			if (carryIdx <= 0)
			{
				return;
			}

			// The drop position travels in args so the reply can tween the slot from where the
			// item was released.
			PanelBackpackEvent.BattleAidCarryChange evtData = new PanelBackpackEvent.BattleAidCarryChange
			{
				item = moveItem.sourceItem,
				carryIdx = carryIdx,
				isCarry = true,
				args = new object[] { moveItem.transform.position },
				cb = OnPlayerBackpackBattleAidCarryRply
			};
			this.Event.Dispatch(PanelBackpackEvent.BATTLEAID_CARRY_CHANGE, new PanelBackpackEvent(evtData));
		}
		/// <summary>
		/// isCarry is left false and item null, so the request means "empty this carry index".
		/// </summary>
		void OnCarryRemove(BPUICarryItemEvent evt)
		{
			int carryIdx = this.GetCarryIdxByCarryItem(evt.target);
			if (carryIdx <= 0)
			{
				return;
			}

			PanelBackpackEvent.BattleAidCarryChange evtData = new PanelBackpackEvent.BattleAidCarryChange
			{
				carryIdx = carryIdx,
				cb = OnPlayerBackpackBattleAidCarryRply
			};
			this.Event.Dispatch(PanelBackpackEvent.BATTLEAID_CARRY_CHANGE, new PanelBackpackEvent(evtData));
		}

		/// <summary>
		/// Reply from the carry-change handler. A non-carry clears the slot. Without args the tween
		/// starts at the slot's own position, so it does not visibly move.
		/// </summary>
		void OnPlayerBackpackBattleAidCarryRply(
			VrItem item,
			int carryIdx,
			bool isCarry,
			object[] args
		)
		{
			int arrIdx = this.CarryIdxToArrIdx(carryIdx);
			if (arrIdx < 0 || arrIdx >= this.carrySprs.Length)
			{
				return;
			}

			if (!isCarry)
			{
				item = null;
			}

			Vector3 pos = this.carrySprs[arrIdx].transform.position;
			if (args != null && args.Length > 0)
			{
				pos = (Vector3)args[0];
			}
			this.SwitchCarryItem(arrIdx, item, pos);
		}
		#endregion
	}
}
