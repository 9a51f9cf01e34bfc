/*
 * Reads two uints, a ulong and a string from an rpc.Rpc and returns an Action that passes them to
 * Invoke.
 */
namespace SolbeNix
{
	public class PlayerTokenSystemClientCmdRT : ClientRpcRTBase
	{
		public   PlayerTokenSystemClientCmdRT()
		{
		}

		public  override global::System.Action build(global::rpc.Rpc r)
		{
			uint p1 = global::SolbeNix.RpcUtil.pop_uint32(r, 0);
			ulong p2 = global::SolbeNix.RpcUtil.pop_uint64(r, 0);
			// p3 is a plain uint read with index 1.
			uint p3 = global::SolbeNix.RpcUtil.pop_uint32(r, 1);
			string p4 = global::SolbeNix.RpcUtil.pop_string(r, 0);
			return () =>
			{
				Invoke(p1, p2, p3, p4);
			};
		}

		protected virtual void Invoke(uint p1, ulong p2, uint p3, string p4)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerTokenSystemClientCmd'");
		}
	}
}
