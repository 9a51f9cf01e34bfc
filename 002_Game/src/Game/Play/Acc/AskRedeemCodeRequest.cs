/*
 * Asks the server to issue a redeem code for an account on this device. OnExecute sends auid and
 * duid as RedeemCodeCreate, and OnApiOk fills Code, Lifetime and Cooldown from the reply. If any
 * of the three keys is missing, the reply becomes AccException(19) and all three keep their
 * initial empty or zero values. Any server error becomes AccException(16) with the errno.
 */
using Newtonsoft.Json.Linq;
using System;

namespace Game.Play.Acc
{
    /// <summary>
    /// 请求服务器生成一个兑换码
    /// </summary>
    public sealed class AskRedeemCodeRequest : FrontendWebRequest
    {
        private const string _REQUEST_JSONKEY_AUID = "auid";
        private const string _REQUEST_JSONKEY_DUID = "duid";

        private const string _RESPONSE_JSONKEY_CODE = "code";
        private const string _RESPONSE_JSONKEY_LIFETIME = "lifetime";
        private const string _RESPONSE_JSONKEY_COOLDOWN = "cooldown";

        public AskRedeemCodeRequest(ulong id, float timeout) : base(id, timeout)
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
            // The order is auid then duid, as PlayerAcc.AskRedeemCode passes them.
            data[_REQUEST_JSONKEY_AUID] = (string)args[0];
            data[_REQUEST_JSONKEY_DUID] = (string)args[1];

            Send(Game.Conf.ConfigWebApis.WebApiID.RedeemCodeCreate, data);
        }

        protected override Core.WebApi.WebApiException OnApiOk(JObject data)
        {
            if (data.Property(_RESPONSE_JSONKEY_CODE) == null
                || data.Property(_RESPONSE_JSONKEY_LIFETIME) == null
                || data.Property(_RESPONSE_JSONKEY_COOLDOWN) == null
                )
            {
                return new AccException(19);
            }

            Code = data[_RESPONSE_JSONKEY_CODE].ToString();
            // Each number goes through its string form before Convert.ToInt32. So a JSON 300 and a
            // JSON "300" both give 300, while 1.5 throws FormatException instead of rounding.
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
