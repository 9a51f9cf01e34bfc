/*
 * Decodes an rpc.Rpc into a deferred Action calling Invoke with a uint, a ulong, a uint list and a
 * list of byte arrays.
 */
namespace SolbeNix
{
	public class PlayerFriendClientCmdRT : ClientRpcRTBase
	{
		public   PlayerFriendClientCmdRT()
		{
		}

		public  override global::System.Action build(global::rpc.Rpc r)
		{
			uint p1 = global::SolbeNix.RpcUtil.pop_uint32(r, 0);
			ulong p2 = global::SolbeNix.RpcUtil.pop_uint64(r, 0);
			global::System.Collections.Generic.List<uint> p3 = global::SolbeNix.RpcUtil.pop_uint32_array(r, 1);
			// Byte-array entries are passed on as read, without conversion.
			global::System.Collections.Generic.List<byte[]> p4 = global::SolbeNix.RpcUtil.pop_bytes_array(r, 0);
			return () =>
			{
				Invoke(p1, p2, p3, p4);
			};
		}

		/// <summary>
		/// Base version logs a warning.
		/// </summary>
		protected virtual void Invoke(uint p1, ulong p2, global::System.Collections.Generic.List<uint> p3, global::System.Collections.Generic.List<byte[]> p4)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerFriendClientCmd'");
		}
	}
}
