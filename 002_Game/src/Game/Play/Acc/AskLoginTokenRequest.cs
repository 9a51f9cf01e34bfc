/*
 * Requests a login token for an existing account. OnExecute sends sid, auid and duid as
 * LoginTokenCreate, and OnApiOk copies the returned acc and token into Acc and Token. Both keys
 * must be present; otherwise the reply becomes AccException(19) and both properties keep their
 * empty starting values. Server errno 17 is reported as account-not-found, and every other errno
 * becomes AccException(16) with the errno.
 */
using Newtonsoft.Json.Linq;
using Game.Conf;
using Game.Core.WebApi;

namespace Game.Play.Acc
{
    /// <summary>
    /// 请向服务端询问一个账务令牌，来开始最后的账户登入
    /// </summary>
    public sealed class AskLoginTokenRequest : FrontendWebRequest
    {
        private const int _ERRNO_ACC_NOT_FOUND = 17;

        private const string _REQUEST_JSONKEY_SID = "sid";
        private const string _REQUEST_JSONKEY_AUID = "auid";
        private const string _REQUEST_JSONKEY_DUID = "duid";

        private const string _RESPONSE_JSONKEY_ACC = "acc";
        private const string _RESPONSE_JSONKEY_TOKEN = "token";

        public AskLoginTokenRequest(ulong id, float timeout) : base(id, timeout)
        {
            this.Acc = string.Empty;
            Token = string.Empty;
        }

        /// <summary>
        /// 账号ID
        /// </summary>
        public string Acc
        {
            get;
            set;
        }

        /// <summary>
        /// 临时令牌
        /// </summary>
        public string Token
        {
            get;
            set;
        }

        protected override void OnExecute(params object[] args)
        {
            JObject data = new JObject();
            // The positional order sid, auid, duid matches PlayerAcc.AskLoginToken. args[0] must
            // be a boxed int for the cast to work.
            data[_REQUEST_JSONKEY_SID] = (int)args[0];
            data[_REQUEST_JSONKEY_AUID] = (string)args[1];
            data[_REQUEST_JSONKEY_DUID] = (string)args[2];

            Send(ConfigWebApis.WebApiID.LoginTokenCreate, data);
        }

        protected override WebApiException OnApiOk(JObject data)
        {
            if (data.Property(_RESPONSE_JSONKEY_ACC) == null
                || data.Property(_RESPONSE_JSONKEY_TOKEN) == null)
            {
                return new AccException(19);
            }

            Acc = data[_RESPONSE_JSONKEY_ACC].ToString();
            Token = data[_RESPONSE_JSONKEY_TOKEN].ToString();

            return null;
        }

        protected override WebApiException OnApiError(int errno, JObject data)
        {
            int apiResultCode = errno;
            // Only 17 gets its own mapping, to AccExceptionNo 33, whose message reads "Account not
            // found".
            if (apiResultCode == _ERRNO_ACC_NOT_FOUND)
            {
                return new AccException(AccExceptionNo.WEB_API_ACC_NOT_FOUND);
            }

            return new AccException(16, errno);
        }
    }
}
