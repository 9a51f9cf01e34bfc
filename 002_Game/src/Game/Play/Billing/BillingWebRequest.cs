/*
 * Shared base for the billing requests. It resolves the billing module's URI and the per-endpoint
 * checksum key from the web API configuration, then POSTs the JSON body there.
 */
using Newtonsoft.Json.Linq;
using System;
using Game.Core.WebApi;
using Game.Conf;
using Game.Core.Common;
using Game.Core.Conf;

namespace Game.Play.Billing {

    public abstract class BillingWebRequest : WebApiRequest {

        public BillingWebRequest(UInt64 id, Single timeout)
            : base(id, timeout) {
        }

        protected void Send(ConfigWebApis.WebApiID apiID, JObject data) {
            // The configuration is looked up on every call, so it must be loaded before any
            // billing request executes.
            ConfigWebApis conf = SingletonBase<ConfigManager>.Instance.GetConfig<ConfigWebApis>();
            ConfigWebApis.WebModule module = ConfigWebApis.WebModule.Billing;
            Send(
                    WebApiMethod.POST,
                    conf.GetApiUri(module),
                    (Int32)apiID,
                    conf.GetApiChecksumKey(module, apiID),
                    data
                );
        }
    } // class BillingWebRequest

} // namespace Game.Play.Billing
