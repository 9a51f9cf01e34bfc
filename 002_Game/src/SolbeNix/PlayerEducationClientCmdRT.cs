/*
 * Reads a uint, a ulong and a string from an rpc.Rpc and returns an Action that passes them to
 * Invoke.
 */
namespace SolbeNix
{
	public class PlayerEducationClientCmdRT : ClientRpcRTBase
	{
		public   PlayerEducationClientCmdRT()
		{
		}

		public  override global::System.Action build(global::rpc.Rpc r)
		{
			uint p1 = global::SolbeNix.RpcUtil.pop_uint32(r, 0);
			ulong p2 = global::SolbeNix.RpcUtil.pop_uint64(r, 0);
			string p3 = global::SolbeNix.RpcUtil.pop_string(r, 0);
			return () =>
			{
				Invoke(p1, p2, p3);
			};
		}

		/// <summary>
		/// Only logs a warning unless overridden.
		/// </summary>
		protected virtual void Invoke(uint p1, ulong p2, string p3)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerEducationClientCmd'");
		}
	}
}
