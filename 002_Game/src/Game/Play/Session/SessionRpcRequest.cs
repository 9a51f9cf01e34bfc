/*
 * Base for session requests; SendSessionServerCmd sends a command tagged with the request id so
 * the reply can complete the matching request.
 */
using Game.Core.Async;
using Game.Core.Common;

using SolbeNix;

namespace Game.Play.Session
{
    public class SessionRpcRequest : AsyncOpBase
    {
        public SessionRpcRequest(ulong id, float timeout)
          : base(id, timeout)
        {
        }

        protected static void SendSessionServerCmd( SessionRpcCmd cmd, ulong id)
        {
             ServerRpc.PlayerSessionServerCmd((uint)cmd, id);
        }
    }
}
