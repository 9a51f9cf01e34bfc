/*
 * Decodes an rpc.Rpc into a deferred Action calling Invoke with two uints, a ulong and a string
 * list.
 */
namespace SolbeNix
{
	public class PlayerCharCardsClientCmdRT : ClientRpcRTBase
	{
		public   PlayerCharCardsClientCmdRT()
		{
		}

		public  override global::System.Action build(global::rpc.Rpc r)
		{
			uint p1 = global::SolbeNix.RpcUtil.pop_uint32(r, 0);
			ulong p2 = global::SolbeNix.RpcUtil.pop_uint64(r, 0);
			// p3 is a second plain uint, read with index 1 after p1's index 0.
			uint p3 = global::SolbeNix.RpcUtil.pop_uint32(r, 1);
			global::System.Collections.Generic.List<string> p4 = global::SolbeNix.RpcUtil.pop_string_array(r, 0);
			return () =>
			{
				Invoke(p1, p2, p3, p4);
			};
		}

		/// <summary>
		/// Default body just logs a warning.
		/// </summary>
		protected virtual void Invoke(uint p1, ulong p2, uint p3, global::System.Collections.Generic.List<string> p4)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerCharCardsClientCmd'");
		}
	}
}
