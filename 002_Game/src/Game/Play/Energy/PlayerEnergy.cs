/*
 * Tracks the player's energy on the client between server updates. A refresh reply or a change
 * notice sets a stored point count, a cap and a time anchor: whole seconds since startup plus the
 * partial progress toward the next point. Each getter calls Refresh, which adds one point per 180
 * elapsed seconds up to the cap, so no timer is needed. Change notices also dispatch event 1 with
 * the delta.
 */
using System.Collections.Generic;
using UnityEngine;
using TitanUtil;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Event;

namespace Game.Play.Energy
{
	public sealed class PlayerEnergy
	{
		/// <summary>
		/// Seconds of real time per recovered point.
		/// </summary>
		const int ONE_POINT_RECOVER_TIME = 180;

		public EventDispatcher<EnergyEvent> Event
		{
			get;
			private set;
		}

		int _energyRefreshed;
		int _energyCap;
		
		/// <summary>
		/// _refreshTimeBase is the whole-second time of the last settlement; _refreshTimeBias is
		/// the seconds already gathered toward the next point at that time.
		/// </summary>
		int _refreshTimeBase;
		int _refreshTimeBias;
		
		public PlayerEnergy()
		{
			_energyRefreshed = 0;
			_energyCap = 0;
			
			_refreshTimeBase = 0;
			_refreshTimeBias = 0;
			
			this.Event = new EventDispatcher<EnergyEvent>();
		}
		
		// 获取体力
		public int GetEnergy()
		{
			Refresh();
			return _energyRefreshed;
		}
		
		// 获取体力上限
		public int GetEnergyCap()
		{
			Refresh();
			return _energyCap;
		}
		
		// 体力恢复时长
		public int GetCountdown()
		{
			Refresh();
			if (_energyRefreshed < _energyCap)
			{
				// Seconds until the next point; for example, bias 170 gives 10.
				int remain = (ONE_POINT_RECOVER_TIME - _refreshTimeBias);
				return Mathf.Clamp(remain, 0, ONE_POINT_RECOVER_TIME);
			}
			return 0;
		}
		
		void Refresh(bool force = false)
		{
			// 结算精确到s
			int now = (int)Time.realtimeSinceStartup;
			if (!force && now == _refreshTimeBase)
			{
				return;
			}
			
			// Example: base 100, bias 50, now 400, 5 points, cap 10. Elapsed is 350, which gives 6
			// points and bias 170. Reaching the cap drops the leftover bias. Before any server
			// data the cap is 0, so energy stays 0.
			int elapsed = (now - _refreshTimeBase) + _refreshTimeBias;
			int refreshed = _energyRefreshed + elapsed / ONE_POINT_RECOVER_TIME;
			int refpointbase = now;
			int refpointbias = elapsed % ONE_POINT_RECOVER_TIME;
			
			if (refreshed >= _energyCap)
			{
				refreshed = _energyCap;
				refpointbias = 0;
			}
			
			_energyRefreshed = refreshed;
			_refreshTimeBase = refpointbase;
			_refreshTimeBias = refpointbias;
		}
		
		// send rpc
		public RefreshRpcRequest SendRefreshRpcRequest()
		{
			RefreshRpcRequest request = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<RefreshRpcRequest>(7.0f);
			if (request.Error == null)
			{
				request.Execute();
			}
			return request;
		}
		
		// handle rpc reply
		public void OnClientCmdReceived(EnergyRpcCmd cmd, ulong id, List<int> intargs)
		{
			switch (cmd)
			{
			case EnergyRpcCmd.RefreshReply:
				HandleRefreshReply(id, intargs);
				break;
			case EnergyRpcCmd.NotifyChanged:
				HandleNotifyChanged(id, intargs);
				break;
			default:
				Log.Warn("Unknown cmd '{0}' received", cmd);
				break;
			}
		}
		
		void HandleRefreshReply(ulong id, List<int> intargs)
		{
			RefreshRpcRequest request = SingletonBase<AsyncOpManager>.Instance.TryGetManagedAsyncOp<RefreshRpcRequest>(id);
			if (request == null)
			{
				return;
			}
			
			EnergyRpcErrno errno = (EnergyRpcErrno)intargs[0];
			if (errno == EnergyRpcErrno.Success)
			{
				_energyRefreshed = intargs[1];
				_energyCap = intargs[2];
				// The server's bias is anchored to the local clock when the reply arrives, so
				// partial progress continues locally.
				_refreshTimeBase = (int)Time.realtimeSinceStartup;
				_refreshTimeBias = intargs[3];
			}

			request.Done(EnergyRpcRequest.ToEnergyException(errno));
		}
		
		void HandleNotifyChanged(ulong id, List<int> intargs)
		{
			int delta = intargs[0];
			int cap = intargs[1];
			
			// Accrual is settled up to now before the delta is applied. The forced second settle
			// runs even within the same second, so the new total is clamped to the new cap. For
			// example, 8 plus 5 with cap 10 becomes 10 and the bias resets.
			Refresh();
			_energyRefreshed += delta;
			_energyCap = cap;
			
			Refresh(true);

			EnergyChangedEventArgs eventArgs = new EnergyChangedEventArgs();
			eventArgs.Delta = delta;
			this.Event.Dispatch(1, new EnergyEvent(eventArgs));
		}
	}
}
