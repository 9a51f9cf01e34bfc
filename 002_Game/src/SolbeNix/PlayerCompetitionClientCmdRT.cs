/*
 * Decodes an rpc.Rpc into a deferred Action that passes a uint, a ulong and two uint lists to
 * Invoke.
 */
namespace SolbeNix
{
	public class PlayerCompetitionClientCmdRT : ClientRpcRTBase
	{
		public   PlayerCompetitionClientCmdRT()
		{
		}

		public  override global::System.Action build(global::rpc.Rpc r)
		{
			uint p1 = global::SolbeNix.RpcUtil.pop_uint32(r, 0);
			ulong p2 = global::SolbeNix.RpcUtil.pop_uint64(r, 0);
			// p3 is read with index 1 and p4 with index 2, both after p1's uint index 0.
			global::System.Collections.Generic.List<uint> p3 = global::SolbeNix.RpcUtil.pop_uint32_array(r, 1);
			global::System.Collections.Generic.List<uint> p4 = global::SolbeNix.RpcUtil.pop_uint32_array(r, 2);
			return () =>
			{
				Invoke(p1, p2, p3, p4);
			};
		}

		/// <summary>
		/// Base body only logs a warning.
		/// </summary>
		protected virtual void Invoke(uint p1, ulong p2, global::System.Collections.Generic.List<uint> p3, global::System.Collections.Generic.List<uint> p4)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerCompetitionClientCmd'");
		}
	}
}
