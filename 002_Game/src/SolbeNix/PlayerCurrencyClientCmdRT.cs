/*
 * Decodes an rpc.Rpc into a deferred Action calling Invoke with a uint, a ulong and a list of
 * signed 64-bit values.
 */
namespace SolbeNix
{
	public class PlayerCurrencyClientCmdRT : ClientRpcRTBase
	{
		public   PlayerCurrencyClientCmdRT()
		{
		}

		public  override global::System.Action build(global::rpc.Rpc r)
		{
			uint p1 = global::SolbeNix.RpcUtil.pop_uint32(r, 0);
			ulong p2 = global::SolbeNix.RpcUtil.pop_uint64(r, 0);
			// Entries are long, so negative values pass through unchanged.
			global::System.Collections.Generic.List<long> p3 = global::SolbeNix.RpcUtil.pop_sint64_array(r, 0);
			return () =>
			{
				Invoke(p1, p2, p3);
			};
		}

		protected virtual void Invoke(uint p1, ulong p2, global::System.Collections.Generic.List<long> p3)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerCurrencyClientCmd'");
		}
	}
}
