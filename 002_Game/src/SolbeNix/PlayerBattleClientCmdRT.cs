/*
 * Converts an rpc.Rpc into a deferred Action whose call passes a uint, a ulong, a uint list and
 * one string to Invoke.
 */
namespace SolbeNix
{
	public class PlayerBattleClientCmdRT : ClientRpcRTBase
	{
		public   PlayerBattleClientCmdRT()
		{
		}

		/// <summary>
		/// Values are read when build runs; the lambda only captures them.
		/// </summary>
		public  override global::System.Action build(global::rpc.Rpc r)
		{
			uint p1 = global::SolbeNix.RpcUtil.pop_uint32(r, 0);
			ulong p2 = global::SolbeNix.RpcUtil.pop_uint64(r, 0);
			global::System.Collections.Generic.List<uint> p3 = global::SolbeNix.RpcUtil.pop_uint32_array(r, 1);
			string p4 = global::SolbeNix.RpcUtil.pop_string(r, 0);
			return () =>
			{
				Invoke(p1, p2, p3, p4);
			};
		}

		/// <summary>
		/// Unless a subclass overrides it, this only logs a warning.
		/// </summary>
		protected virtual void Invoke(uint p1, ulong p2, global::System.Collections.Generic.List<uint> p3, string p4)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerBattleClientCmd'");
		}
	}
}
