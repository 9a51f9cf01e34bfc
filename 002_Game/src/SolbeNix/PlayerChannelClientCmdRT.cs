/*
 * Decodes an rpc.Rpc into a deferred Action that calls Invoke with a uint, a uint list and a
 * string list; no ulong is read here.
 */
namespace SolbeNix
{
	public class PlayerChannelClientCmdRT : ClientRpcRTBase
	{
		public   PlayerChannelClientCmdRT()
		{
		}

		public  override global::System.Action build(global::rpc.Rpc r)
		{
			uint p1 = global::SolbeNix.RpcUtil.pop_uint32(r, 0);
			// The uint list is read with index 1, while p1 was read with uint index 0.
			global::System.Collections.Generic.List<uint> p2 = global::SolbeNix.RpcUtil.pop_uint32_array(r, 1);
			global::System.Collections.Generic.List<string> p3 = global::SolbeNix.RpcUtil.pop_string_array(r, 0);
			return () =>
			{
				Invoke(p1, p2, p3);
			};
		}

		/// <summary>
		/// Logs a warning unless a subclass overrides it.
		/// </summary>
		protected virtual void Invoke(uint p1, global::System.Collections.Generic.List<uint> p2, global::System.Collections.Generic.List<string> p3)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerChannelClientCmd'");
		}
	}
}
