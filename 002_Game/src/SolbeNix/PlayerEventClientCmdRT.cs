/*
 * Decodes an rpc.Rpc into a deferred Action calling Invoke with two uints and two strings; no
 * ulong is read.
 */
namespace SolbeNix
{
	public class PlayerEventClientCmdRT : ClientRpcRTBase
	{
		public   PlayerEventClientCmdRT()
		{
		}

		public  override global::System.Action build(global::rpc.Rpc r)
		{
			uint p1 = global::SolbeNix.RpcUtil.pop_uint32(r, 0);
			// The second uint and the second string each use index 1, after the index 0 reads of
			// their kind.
			uint p2 = global::SolbeNix.RpcUtil.pop_uint32(r, 1);
			string p3 = global::SolbeNix.RpcUtil.pop_string(r, 0);
			string p4 = global::SolbeNix.RpcUtil.pop_string(r, 1);
			return () =>
			{
				Invoke(p1, p2, p3, p4);
			};
		}

		protected virtual void Invoke(uint p1, uint p2, string p3, string p4)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerEventClientCmd'");
		}
	}
}
