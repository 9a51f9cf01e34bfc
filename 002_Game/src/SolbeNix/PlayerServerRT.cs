/*
 * Client-side RPC receivers. Each build decodes one call's arguments from the Rpc message up front
 * and returns an action that passes them to Invoke when run. The base Invoke only logs a warning,
 * and derived classes override it to handle the command.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using rpc;

namespace SolbeNix
{
	public class PlayerAchievementClientCmdRT : ClientRpcRTBase
	{
		public PlayerAchievementClientCmdRT () : base() { }

		public override Action build(Rpc r)
		{
			// p1 and p3 are read from uint32 positions 0 and 1. The closure below captures the
			// decoded values, so the message is not read again when the action runs.
			uint p1 = RpcUtil.pop_uint32(r, 0);
			ulong p2 = RpcUtil.pop_uint64(r, 0);
			uint p3 = RpcUtil.pop_uint32(r, 1);
			string p4 = RpcUtil.pop_string(r, 0);
			return () => { Invoke(p1, p2, p3, p4); } ;
		}

		protected virtual void Invoke(uint p1, ulong p2, uint p3, string p4)
		{
			TitanUtil.Log.Warn("NYI. 'PlayerAchievementClientCmd'");
		}	
	
	}

	public class PlayerAttributeClientCmdRT : ClientRpcRTBase
	{
		public PlayerAttributeClientCmdRT () : base() { }

		public override Action build(Rpc r)
		{
			uint p1 = RpcUtil.pop_uint32(r, 0);
			ulong p2 = RpcUtil.pop_uint64(r, 0);
			List<uint> p3 = RpcUtil.pop_uint32_array(r, 1);
			List<string> p4 = RpcUtil.pop_string_array(r, 0);
			return () => { Invoke(p1, p2, p3, p4); } ;
		}

		protected virtual void Invoke(uint p1, ulong p2, List<uint> p3, List<string> p4)
		{
			TitanUtil.Log.Warn("NYI. 'PlayerAttributeClientCmd'");
		}	
	
	}

	public class PlayerAvgClientCmdRT : ClientRpcRTBase
	{
		public PlayerAvgClientCmdRT () : base() { }

		public override Action build(Rpc r)
		{
			uint p1 = RpcUtil.pop_uint32(r, 0);
			ulong p2 = RpcUtil.pop_uint64(r, 0);
			List<uint> p3 = RpcUtil.pop_uint32_array(r, 1);
			List<string> p4 = RpcUtil.pop_string_array(r, 0);
			return () => { Invoke(p1, p2, p3, p4); } ;
		}

		protected virtual void Invoke(uint p1, ulong p2, List<uint> p3, List<string> p4)
		{
			TitanUtil.Log.Warn("NYI. 'PlayerAvgClientCmd'");
		}	
	
	}

}
