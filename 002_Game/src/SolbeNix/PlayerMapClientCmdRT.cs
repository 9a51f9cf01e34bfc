/*
 * Decodes an rpc.Rpc into a deferred Action calling Invoke with a uint, a ulong, a uint list and
 * one string.
 */
namespace SolbeNix
{
	public class PlayerMapClientCmdRT : ClientRpcRTBase
	{
		public   PlayerMapClientCmdRT()
		{
		}

		public  override global::System.Action build(global::rpc.Rpc r)
		{
			uint p1 = global::SolbeNix.RpcUtil.pop_uint32(r, 0);
			ulong p2 = global::SolbeNix.RpcUtil.pop_uint64(r, 0);
			global::System.Collections.Generic.List<uint> p3 = global::SolbeNix.RpcUtil.pop_uint32_array(r, 1);
			// A single string here, not a list.
			string p4 = global::SolbeNix.RpcUtil.pop_string(r, 0);
			return () =>
			{
				Invoke(p1, p2, p3, p4);
			};
		}

		/// <summary>
		/// Logs a warning by default.
		/// </summary>
		protected virtual void Invoke(uint p1, ulong p2, global::System.Collections.Generic.List<uint> p3, string p4)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerMapClientCmd'");
		}
	}
}
