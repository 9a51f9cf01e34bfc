/*
 * Queries the current redeem code of an account on this device. OnExecute sends auid and duid as
 * RedeemCodeStatus, and OnApiOk reads code, lifetime and cooldown from the reply into the matching
 * properties. The request body and reply handling match AskRedeemCodeRequest; only the API id
 * differs. A reply missing any key yields AccException(19), and any server error yields
 * AccException(16) carrying the errno.
 */
using Newtonsoft.Json.Linq;
using System;

namespace Game.Play.Acc
{
    /// <summary>
    /// 请求服务器返回兑换码是否存在
    /// </summary>
    public sealed class AskRedeemCodeStatusRequest : FrontendWebRequest
    {

        private const string _REQUEST_JSONKEY_AUID = "auid";
        private const string _REQUEST_JSONKEY_DUID = "duid";

        private const string _RESPONSE_JSONKEY_CODE = "code";
        private const string _RESPONSE_JSONKEY_LIFETIME = "lifetime";
        private const string _RESPONSE_JSONKEY_COOLDOWN = "cooldown";

        public AskRedeemCodeStatusRequest(ulong id, float timeout) : base(id, timeout)
        {
            Code = string.Empty;
            Lifetime = 0;
            Cooldown = 0;
        }

        /// <summary>
        /// 兑换码
        /// </summary>
        public string Code
        {
            get;
            private set;
        }
        /// <summary>
        /// 兑换码有效时间
        /// </summary>
        public int Lifetime
        {
            get;
            private set;
        }
        /// <summary>
        /// 兑换码冷却时间
        /// </summary>
        public int Cooldown
        {
            get;
            private set;
        }

        protected override void OnExecute(params object[] args)
        {
            JObject data = new JObject();
            data[_REQUEST_JSONKEY_AUID] = (string)args[0];
            data[_REQUEST_JSONKEY_DUID] = (string)args[1];

            Send(Game.Conf.ConfigWebApis.WebApiID.RedeemCodeStatus, data);
        }

        protected override Core.WebApi.WebApiException OnApiOk(JObject data)
        {
            // All three keys are checked before any property is written, so a partial reply leaves
            // the properties untouched.
            if (data.Property(_RESPONSE_JSONKEY_CODE) == null
                || data.Property(_RESPONSE_JSONKEY_LIFETIME) == null
                || data.Property(_RESPONSE_JSONKEY_COOLDOWN) == null
                )
            {
                return new AccException(19);
            }

            Code = data[_RESPONSE_JSONKEY_CODE].ToString();
            // Convert.ToInt32 parses the token's text, so a numeric 60 or a quoted "60" both
            // become 60. A fractional value throws FormatException.
            Lifetime = Convert.ToInt32(data[_RESPONSE_JSONKEY_LIFETIME].ToString());
            Cooldown = Convert.ToInt32(data[_RESPONSE_JSONKEY_COOLDOWN].ToString());

            return null;
        }

        protected override Core.WebApi.WebApiException OnApiError(int errno, JObject data)
        {
            int apiResultCode = errno;

            return new AccException(16, errno);
        }
    }
}
