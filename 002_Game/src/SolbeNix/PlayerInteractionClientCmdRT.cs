/*
 * Turns an rpc.Rpc into a deferred Action: a uint, a ulong, a uint list and a string list are read
 * here and passed to Invoke when it runs.
 */
namespace SolbeNix
{
	public class PlayerInteractionClientCmdRT : ClientRpcRTBase
	{
		public   PlayerInteractionClientCmdRT()
		{
		}

		/// <summary>
		/// Reading happens once, in build.
		/// </summary>
		public  override global::System.Action build(global::rpc.Rpc r)
		{
			uint p1 = global::SolbeNix.RpcUtil.pop_uint32(r, 0);
			ulong p2 = global::SolbeNix.RpcUtil.pop_uint64(r, 0);
			global::System.Collections.Generic.List<uint> p3 = global::SolbeNix.RpcUtil.pop_uint32_array(r, 1);
			global::System.Collections.Generic.List<string> p4 = global::SolbeNix.RpcUtil.pop_string_array(r, 0);
			return () =>
			{
				Invoke(p1, p2, p3, p4);
			};
		}

		/// <summary>
		/// Logs a warning unless overridden.
		/// </summary>
		protected virtual void Invoke(uint p1, ulong p2, global::System.Collections.Generic.List<uint> p3, global::System.Collections.Generic.List<string> p4)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerInteractionClientCmd'");
		}
	}
}
