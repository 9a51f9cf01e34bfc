/*
 * Decodes an rpc.Rpc into a deferred Action that passes a uint, a ulong and a string list to
 * Invoke.
 */
namespace SolbeNix
{
	public class PlayerCharCardsServerCmdRT : ClientRpcRTBase
	{
		public   PlayerCharCardsServerCmdRT()
		{
		}

		/// <summary>
		/// The three reads run here, before the Action is ever invoked.
		/// </summary>
		public  override global::System.Action build(global::rpc.Rpc r)
		{
			uint p1 = global::SolbeNix.RpcUtil.pop_uint32(r, 0);
			ulong p2 = global::SolbeNix.RpcUtil.pop_uint64(r, 0);
			global::System.Collections.Generic.List<string> p3 = global::SolbeNix.RpcUtil.pop_string_array(r, 0);
			return () =>
			{
				Invoke(p1, p2, p3);
			};
		}

		/// <summary>
		/// Only logs a warning; PlayerCharCardsServerCmd does not override it.
		/// </summary>
		protected virtual void Invoke(uint p1, ulong p2, global::System.Collections.Generic.List<string> p3)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerCharCardsServerCmd'");
		}
	}
}
