/*
 * Request that sends one heartbeat tagged with its id; PlayerSession completes it when a reply
 * with that id arrives.
 */
using Game.Core.Async;

namespace Game.Play.Session
{
	public sealed class HeartbeatRpcRequest : SessionRpcRequest
    {
		public HeartbeatRpcRequest(ulong id, float timeout)
		: base(id, timeout)
        {
        }

		protected override void OnExecute(params object[] args)
		{	
			SendSessionServerCmd(SessionRpcCmd.HeartbeatRequest, Id);
		}
    }
}
