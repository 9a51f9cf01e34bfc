/*
 * Fetches the game server list through the Game module URI and checksum key from ConfigWebApis, so
 * ConfigSetupAgent must already have set the web API root.
 */
using Game.Conf;
using Game.Core.Async;
using Game.Core.Conf;
using Newtonsoft.Json.Linq;
using Game.Core;
using Game.Core.WebApi;
using Newtonsoft.Json;

namespace Game.Conf.Setup
{
    public sealed class WebGameApis
    {
        public static GetServerListReq SendGetServers()
        {
            GetServerListReq requset = AsyncOpManager.Instance.CreateManagedAsyncOp<GetServerListReq>(7f);
            // Execute runs only if the new operation has no error yet. Either way the request is
            // returned, and the caller polls IsDone.
            if (requset.Error == null)
                requset.Execute();
            return requset;
        }
    }

    public sealed class GetServerListReq : WebGameApiRequest
    {
        public GetServerListReq(ulong id, float timeout) : base(id, timeout) { }

        public GameServer[] GameServers { get; private set; }

        protected override void OnExecute(params object[] args)
        {
            base.Send(ConfigWebApis.WebApiID.GameGetServerList, null);
        }

        protected override WebApiException OnApiOk(JArray data)
        {
            // Round-trips the array through JSON text to deserialize it into GameServer objects.
            GameServers = JsonConvert.DeserializeObject<GameServer[]>(JsonConvert.SerializeObject(data));
            return null;
        }
    }

    public abstract class WebGameApiRequest : WebApiRequest
    {
        public WebGameApiRequest(ulong id, float timeout) : base(id, timeout) { }

        protected void Send(ConfigWebApis.WebApiID apiID, JObject data)
        {
            var cnf = ConfigManager.Instance.GetConfig<ConfigWebApis>();
            ConfigWebApis.WebModule mod = ConfigWebApis.WebModule.Game;
            // A checksum key missing from ConfigWebApis goes out as null.
            Send(WebApiMethod.GET, cnf.GetApiUri(mod), (int)apiID, cnf.GetApiChecksumKey(mod, apiID), data);
        }
    }
}
