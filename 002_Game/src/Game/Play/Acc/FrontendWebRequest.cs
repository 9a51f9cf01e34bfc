/*
 * Gives every account request one Send helper. It looks up the WebApi config, always uses the
 * Login module and the GET method, and passes that module's URI, the numeric API id and the
 * per-API checksum key to the inherited five-argument Send.
 */
using Newtonsoft.Json.Linq;
using Game.Conf;
using Game.Core.Conf;
using Game.Core.WebApi;
using Game.Core.Common;

namespace Game.Play.Acc
{
    /// <summary>
    /// Web请求基类
    /// </summary>
    public abstract class FrontendWebRequest : WebApiRequest
    {
        public FrontendWebRequest(ulong id, float timeout) : base(id, timeout)
        {
        }

        protected void Send(ConfigWebApis.WebApiID apiID, JObject data)
        {
            ConfigWebApis cfgApis = SingletonBase<ConfigManager>.Instance.GetConfig<ConfigWebApis>();

            ConfigWebApis.WebModule module = ConfigWebApis.WebModule.Login;
            Send
            (
                Game.Core.WebApi.WebApiMethod.GET,
                cfgApis.GetApiUri(module),
                (int)apiID,
                cfgApis.GetApiChecksumKey(module, apiID),
                data
            );
        }
    }
}
