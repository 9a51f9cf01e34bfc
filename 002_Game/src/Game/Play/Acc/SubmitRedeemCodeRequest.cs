/*
 * Sends an account name, a redeem code and the device UID as RedeemCodeSubmit, and on success
 * stores the auid the server returns. OnApiError turns the server errno into account exceptions.
 * Unknown account and expired code both become one account-or-code-not-found number, and blocked
 * account and blocked device each get their own number. Anything else becomes AccException(16)
 * with the errno.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using Game.Core.Common;
using Game.Conf;

namespace Game.Play.Acc
{
    /// <summary>
    /// 向服务器发送兑换码以及自己的帐号和设备
    /// </summary>
    public sealed class SubmitRedeemCodeRequest : FrontendWebRequest
    {
        #region Constants

        /// <summary>
        /// 账户不存在
        /// </summary>
        private const int _ERRNO_ACC_NOT_FOUND = 17;

        /// <summary>
        /// 帐号已经被封禁
        /// </summary>
        private const int _ERRNO_ACC_BLOCKED = 18;
        /// <summary>
        /// 设备已经封禁
        /// </summary>
        private const int _ERRNO_DUID_BLOCKED = 19;

        /// <summary>
        /// 兑换码已失效
        /// </summary>
        private const int _ERRNO_REDEEM_CODE_EXPIRED = 20;

        /// <summary>
        /// 账户
        /// </summary>
        private const string _REQUEST_JSONKEY_ACC = "acc";
        //设备UID
        private const string _REQUEST_JSONKEY_DUID = "duid";
        //兑换码
        private const string _REQUEST_JSONKEY_CODE = "code";

        /// <summary>
        /// Field.AUID
        /// </summary>
        private const string _RESPONSE_JSONKEY_AUID = "auid";

        #endregion

        public SubmitRedeemCodeRequest(ulong id, float timeout) : base(id, timeout)
        {
            Auid = string.Empty;
        }


        /// <summary>
        /// AUID
        /// </summary>
        public string Auid
        {
            get;
            private set;
        }

        protected override void OnExecute(params object[] args)
        {
            JObject data = new JObject();
            // The arguments are positional: args[0] is acc, args[1] is code and args[2] is duid,
            // matching PlayerAcc.SubmitRedeemCode.
            data[_REQUEST_JSONKEY_ACC] = (string)args[0];
            data[_REQUEST_JSONKEY_CODE] = (string)args[1];
            data[_REQUEST_JSONKEY_DUID] = (string)args[2];

            Send(Game.Conf.ConfigWebApis.WebApiID.RedeemCodeSubmit, data);
        }

        protected override Core.WebApi.WebApiException OnApiOk(JObject data)
        {
            if (data.Property(_RESPONSE_JSONKEY_AUID) == null)
            {
                // This 19 is an AccException number for a malformed reply. It is unrelated to
                // server errno 19, which OnApiError treats as a blocked device.
                return new AccException(19);
            }

            // Auid is set only here, so after any failure it stays empty.
            Auid = data[_RESPONSE_JSONKEY_AUID].ToString();
            return null;
        }

        protected override Core.WebApi.WebApiException OnApiError(int errno, JObject data)
        {
            int apiResultCode = errno;
            switch (apiResultCode)
            {
                // Not-found and expired share one number, so the resulting message cannot tell
                // which of the two happened.
                case _ERRNO_ACC_NOT_FOUND:
                case _ERRNO_REDEEM_CODE_EXPIRED:
                    return new AccException(AccExceptionNo.WEB_API_ACC_OR_CODE_NOT_FOUND);

                case _ERRNO_ACC_BLOCKED:
                    return new AccException(AccExceptionNo.WEB_API_ACC_BLOCKED);

                case _ERRNO_DUID_BLOCKED:
                    return new AccException(AccExceptionNo.WEB_API_DUID_BLOCKED);

                default:
                    return new AccException(16, errno);
            }
        }
    }
}
