/*
 * Asks the login server to create an account. OnExecute packs the server id and device UID into a
 * JSON body and sends it as LoginAccCreate, and OnApiOk stores the returned auid in Auid. A reply
 * lacking auid becomes AccException(19), and any server error becomes AccException(16) carrying
 * the errno.
 */
using Newtonsoft.Json.Linq;
using Game.Conf;
using Game.Core.WebApi;

namespace Game.Play.Acc
{
    /// <summary>
    /// 创建一个账户（需联网）
    /// </summary>
    public sealed class AskLoginAccRequest : FrontendWebRequest
    {
        private const string _REQUEST_JSONKEY_SID = "sid";
        private const string _REQUEST_JSONKEY_DUID = "duid";

        private const string _RESPONSE_JSONKEY_AUID = "auid";

        public AskLoginAccRequest(ulong id, float timeout) : base(id, timeout)
        {
            Auid = string.Empty;
        }

        /// <summary>
        /// 用户AccountID
        /// </summary>
        public string Auid
        {
            get;
            private set;
        }

        protected override void OnExecute(params object[] args)
        {
            JObject data = new JObject();
            // args follow the order used by PlayerAcc.AskLoginAcc, sid then duid. The cast needs a
            // boxed int.
            data[_REQUEST_JSONKEY_SID] = (int)args[0];
            data[_REQUEST_JSONKEY_DUID] = (string)args[1];

            Send(ConfigWebApis.WebApiID.LoginAccCreate, data);
        }

        protected override WebApiException OnApiOk(JObject data)
        {
            if (data.Property(_RESPONSE_JSONKEY_AUID) == null)
            {
                return new AccException(19);
            }

            Auid = data[_RESPONSE_JSONKEY_AUID].ToString();

            // Returning null tells the base request there was no error.
            return null;
        }

        protected override WebApiException OnApiError(int errno, JObject data)
        {
            int apiResultCode = errno;
            return new AccException(16, errno);
        }
    }
}
