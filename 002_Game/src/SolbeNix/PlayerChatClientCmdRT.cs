/*
 * Decodes an rpc.Rpc into a deferred Action calling Invoke with a uint, a uint list and a list of
 * byte arrays.
 */
namespace SolbeNix
{
	public class PlayerChatClientCmdRT : ClientRpcRTBase
	{
		public   PlayerChatClientCmdRT()
		{
		}

		public  override global::System.Action build(global::rpc.Rpc r)
		{
			uint p1 = global::SolbeNix.RpcUtil.pop_uint32(r, 0);
			global::System.Collections.Generic.List<uint> p2 = global::SolbeNix.RpcUtil.pop_uint32_array(r, 1);
			// Entries stay raw byte arrays; nothing here turns them into text.
			global::System.Collections.Generic.List<byte[]> p3 = global::SolbeNix.RpcUtil.pop_bytes_array(r, 0);
			return () =>
			{
				Invoke(p1, p2, p3);
			};
		}

		/// <summary>
		/// Base body logs a warning only.
		/// </summary>
		protected virtual void Invoke(uint p1, global::System.Collections.Generic.List<uint> p2, global::System.Collections.Generic.List<byte[]> p3)
		{
			global::TitanUtil.Log.Warn("NYI. 'PlayerChatClientCmd'");
		}
	}
}
