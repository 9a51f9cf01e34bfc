/*
 * Asks one setup URI which version, servers, web roots, patch root and app link apply to a client
 * version key, and exposes the answer as properties. ConfigSetupAgent calls Execute with the URI
 * and key, waits on IsDone, then reads Error or the properties.
 */
using Newtonsoft.Json.Linq;

using Game.Core;
using Game.Core.WebApi;

namespace Game.Conf.Setup
{
    public sealed class WebGameApiVersionReq : WebApiRequest
    {
        const int _ERRNO_VERSION_NOT_FOUND = 16;

        const string _REQUEST_JSONKEY_KEY = "key";

        const string _RESPONSE_JSONKEY_VERSION = "version";
        const string _RESPONSE_JSONKEY_SERVER = "server";
        const string _RESPONSE_JSONKEY_PATH = "patch";
        const string _RESPONSE_JSONKEY_WEB = "web";
        const string _RESPONSE_JSONKEY_BILLING = "billing";
        const string _RESPONSE_JSONKEY_APP = "app";
        const string _RESPONSE_JSONKEY_DISABLED = "disabled";
        const string _RESPONSE_JSONKEY_Compatibility = "compatibility";

        public WebGameApiVersionReq(ulong id, float timeout) : base(id, timeout) { }

        public string Version { get; private set; }
        public string Server { get; private set; }
        public string Patch { get; private set; }
        public string Web { get; private set; }
        public string WebBilling { get; private set; }
        public string App { get; private set; }
        public bool Disabled { get; private set; }
        public bool Compatibility { get; private set; }

        public ConfigSetupAgentException ConvertException()
        {
            if (Exception != null)
                return new ConfigSetupAgentException(ConfigSetupAgentExceptionNo.WEB_API_BAES_ERROR, Exception.ToString());
            return null;
        }

        /// <summary>
        /// Expects args[0] to be the URI and args[1] the version key string. The key is sent as the
        /// single JSON field "key" of a GET request.
        /// </summary>
        protected override void OnExecute(params object[] args)
        {
            string uri = (string)args[0];
            string version = (string)args[1];
            JObject data = new JObject();
            data[_REQUEST_JSONKEY_KEY] = version;
            Send(uri, data);
        }

        /// <summary>
        /// Every listed field must be present, or exception number 19 is returned and no property
        /// is set. A string field that is present but JSON null reads as a null string.
        /// </summary>
        protected override WebApiException OnApiOk(JObject data)
        {
            if (data.Property(_RESPONSE_JSONKEY_VERSION) == null ||
                data.Property(_RESPONSE_JSONKEY_SERVER) == null ||
                data.Property(_RESPONSE_JSONKEY_PATH) == null ||
                data.Property(_RESPONSE_JSONKEY_WEB) == null ||
                data.Property(_RESPONSE_JSONKEY_APP) == null ||
                data.Property(_RESPONSE_JSONKEY_DISABLED) == null ||
                data.Property(_RESPONSE_JSONKEY_BILLING) == null)
                return new ConfigSetupAgentException(19);

            Version = (string)data[_RESPONSE_JSONKEY_VERSION];
            Server = (string)data[_RESPONSE_JSONKEY_SERVER];
            Patch = (string)data[_RESPONSE_JSONKEY_PATH];
            Web = (string)data[_RESPONSE_JSONKEY_WEB];
            WebBilling = (string)data[_RESPONSE_JSONKEY_BILLING];
            App = (string)data[_RESPONSE_JSONKEY_APP];
            Disabled = (bool)data[_RESPONSE_JSONKEY_DISABLED];
            // "compatibility" is the only optional field and defaults to false, in which case
            // ConfigSetupAgent accepts only client codes at or below the server's.
            Compatibility = data.Property(_RESPONSE_JSONKEY_Compatibility) != null ? (bool)data[_RESPONSE_JSONKEY_Compatibility] : false;

            return null;
        }

        /// <summary>
        /// Only server error 16 is mapped, to WEB_API_VERSION_NOT_FOUND; other codes get no
        /// exception from here.
        /// </summary>
        protected override WebApiException OnApiError(int errno, JObject data)
        {
            switch (errno)
            {
                case _ERRNO_VERSION_NOT_FOUND:
                    return new ConfigSetupAgentException(ConfigSetupAgentExceptionNo.WEB_API_VERSION_NOT_FOUND);
            }

            return null;
        }

        /// <summary>
        /// No API ID or checksum key is passed, and the ask URI is used as given rather than built
        /// from ConfigWebApis.
        /// </summary>
        void Send(string uri, JObject data)
        {
            Send(WebApiMethod.GET, uri, null, null, data);
        }
    }
}
