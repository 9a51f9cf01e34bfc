/*
 * Sends a store receipt and its signature to the billing web API for verification. OnExecute posts
 * six positional values: session, account, platform, app type, signature and receipt JSON. OnApiOk
 * accepts the reply only when it carries both productID and tradeNo, and stores them in the public
 * properties. Otherwise it returns BillingException 19. A null return from OnApiOk is the success
 * result handed back to the base request.
 */
using Newtonsoft.Json.Linq;
using System;
using Game.Core.WebApi;
using Game.Conf;

namespace Game.Play.Billing {

    public sealed class BillingPurchaseVerifyRequest : BillingWebRequest {

        private const string _REQUEST_JSONKEY_SID = "sid";
        private const string _REQUEST_JSONKEY_ACC = "acc";
        private const string _REQUEST_JSONKEY_PLATFORM = "platform";
        private const string _REQUEST_JSONKEY_IS_FREE_APP = "app_type";

        private const string _REQUEST_JSONKEY_SIGNATURE = "signature";
        private const string _REQUEST_JSONKEY_RECEIPT_JSON = "receipt_json";

        private const string _REQUEST_JSONKEY_IOS_TRADE_NO = "tradeNo";
        private const string _REQUEST_JSONKEY_IOS_PRODUCT_ID = "tpProductID";
        private const string _REQUEST_JSONKEY_IOS_ORDER_ID = "tpOrderID";
        private const string _REQUEST_JSONKEY_IOS_RECEIPT_DATA = "receiptData";

        private const string _RESPONSE_JSONKEY_PRODUCT_ID = "productID";
        private const string _RESPONSE_JSONKEY_TRADENO = "tradeNo";

        private const Int32 _ERRNO_READ_DATA_FAILED = 19;

        public BillingPurchaseVerifyRequest(UInt64 id, Single timeout)
            : base(id, timeout) {
        }
        public String tradeNo { get; private set; }
        public String productID { get; private set; }

        protected override void OnExecute(params Object [] args) {
            JObject data = new JObject();
            // The argument order matters. args[0], args[2] and args[3] are boxed Int32 values,
            // while args[1], args[4] and args[5] are strings; a different boxed type makes the
            // cast throw.
            data[_REQUEST_JSONKEY_SID] = (Int32) args[0];
            data[_REQUEST_JSONKEY_ACC] = (String) args[1];
            data[_REQUEST_JSONKEY_PLATFORM] = (Int32) args[2];
            data[_REQUEST_JSONKEY_IS_FREE_APP] = (Int32)args[3];
            data[_REQUEST_JSONKEY_SIGNATURE] = (String) args[4];
            data[_REQUEST_JSONKEY_RECEIPT_JSON] = (String) args[5];
            Send(Game.Conf.ConfigWebApis.WebApiID.BillingPurchaseVerify, data);
        }

        protected override WebApiException OnApiOk(JObject data) {

            // 信息缺失时返回错误
            if(data.Property(_RESPONSE_JSONKEY_PRODUCT_ID) == null 
                || data.Property(_RESPONSE_JSONKEY_TRADENO) == null) {
                    return new BillingException(_ERRNO_READ_DATA_FAILED);
            }

            productID = (String) data[_RESPONSE_JSONKEY_PRODUCT_ID];
            tradeNo = (String) data[_RESPONSE_JSONKEY_TRADENO];
            return null;
        }
    } // class BillingPurchaseVerifyRequest

} // namespace Game.Play.Billing
