/*
 * Reads a uint and a string from an rpc.Rpc and returns an Action that later passes both to
 * Invoke.
 */
namespace SolbeNix
{
	public class PlayerGmClientCmdRT : ClientRpcRTBase
	{
		public   PlayerGmClientCmdRT()
		{
		}

		public  override global::System.Action build(global::rpc.Rpc r)
		{
			uint p1 = global::SolbeNix.RpcUtil.pop_uint32(r, 0);
			string p2 = global::SolbeNix.RpcUtil.pop_string(r, 0);
			return () =>
			{
				Invoke(p1, p2);
			};
		}

		/// <summary>
		/// Only logs a warning by default.
		/// </summary>
		protected virtual void Invoke(uint p1, string p2)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerGmClientCmd'");
		}
	}
}
