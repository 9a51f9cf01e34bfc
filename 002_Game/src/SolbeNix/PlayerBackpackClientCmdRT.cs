/*
 * Turns an rpc.Rpc into a deferred Action: build reads a uint, a ulong, a uint list and a string
 * list, and the Action hands them to Invoke.
 */
namespace SolbeNix
{
	public class PlayerBackpackClientCmdRT : ClientRpcRTBase
	{
		public   PlayerBackpackClientCmdRT()
		{
		}

		public  override global::System.Action build(global::rpc.Rpc r)
		{
			// All four reads happen now, in build, not when the returned Action later runs.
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
		/// Base version only logs a warning, so a subclass must override it to act on the values.
		/// </summary>
		protected virtual void Invoke(uint p1, ulong p2, global::System.Collections.Generic.List<uint> p3, global::System.Collections.Generic.List<string> p4)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerBackpackClientCmd'");
		}
	}
}
