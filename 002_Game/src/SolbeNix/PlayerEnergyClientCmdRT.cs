/*
 * Decodes an rpc.Rpc into a deferred Action calling Invoke with a uint, a ulong and a list of
 * signed 32-bit ints.
 */
namespace SolbeNix
{
	public class PlayerEnergyClientCmdRT : ClientRpcRTBase
	{
		public   PlayerEnergyClientCmdRT()
		{
		}

		public  override global::System.Action build(global::rpc.Rpc r)
		{
			uint p1 = global::SolbeNix.RpcUtil.pop_uint32(r, 0);
			ulong p2 = global::SolbeNix.RpcUtil.pop_uint64(r, 0);
			// Entries are int, so negative values pass through.
			global::System.Collections.Generic.List<int> p3 = global::SolbeNix.RpcUtil.pop_sint32_array(r, 0);
			return () =>
			{
				Invoke(p1, p2, p3);
			};
		}

		protected virtual void Invoke(uint p1, ulong p2, global::System.Collections.Generic.List<int> p3)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerEnergyClientCmd'");
		}
	}
}
