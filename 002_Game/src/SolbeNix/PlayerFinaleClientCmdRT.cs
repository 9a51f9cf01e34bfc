/*
 * Reads a uint, a ulong and a uint list from an rpc.Rpc and returns an Action that hands them to
 * Invoke.
 */
namespace SolbeNix
{
	public class PlayerFinaleClientCmdRT : ClientRpcRTBase
	{
		public   PlayerFinaleClientCmdRT()
		{
		}

		public  override global::System.Action build(global::rpc.Rpc r)
		{
			uint p1 = global::SolbeNix.RpcUtil.pop_uint32(r, 0);
			ulong p2 = global::SolbeNix.RpcUtil.pop_uint64(r, 0);
			// The uint list uses index 1, after p1's index 0.
			global::System.Collections.Generic.List<uint> p3 = global::SolbeNix.RpcUtil.pop_uint32_array(r, 1);
			return () =>
			{
				Invoke(p1, p2, p3);
			};
		}

		protected virtual void Invoke(uint p1, ulong p2, global::System.Collections.Generic.List<uint> p3)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerFinaleClientCmd'");
		}
	}
}
