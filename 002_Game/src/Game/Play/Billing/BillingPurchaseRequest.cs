/*
 * Starts a purchase on the billing web API. OnExecute posts the account, platform, product key and
 * app type. OnApiOk requires both productID and tradeNo in the reply and stores them; otherwise it
 * returns BillingException 19 and leaves both properties as they were.
 */
using Newtonsoft.Json.Linq;
using System;
using Game.Core.WebApi;
using Game.Conf;

namespace Game.Play.Billing {

    public sealed class BillingPurchaseRequest : BillingWebRequest {

        private const string _REQUEST_JSONKEY_ACC = "acc";
        private const string _REQUEST_JSONKEY_PLATFORM = "platform";
        private const string _REQUEST_JSONKEY_KEY = "key";
        private const string _RESPONSE_JSONKEY_PRODUCT_ID = "productID";
        private const string _RESPONSE_JSONKEY_TRADENO = "tradeNo";
        private const string _REQUEST_JSONKEY_IS_FREE_APP = "app_type";

        private const Int32 _ERRNO_READ_DATA_FAILED = 19;

        public BillingPurchaseRequest(UInt64 id, Single timeout)
            : base(id, timeout) {
        }

        public String productID { get; private set; }
        public String tradeNo { get; private set; }

        protected override void OnExecute(params Object [] args) {
            JObject data = new JObject();
            // The argument order is fixed: the account string first, then the platform, key and
            // app type as boxed Int32 values.
            data[_REQUEST_JSONKEY_ACC] = (String) args[0];
            data[_REQUEST_JSONKEY_PLATFORM] = (Int32) args[1];
            data[_REQUEST_JSONKEY_KEY] = (Int32)args[2];
            data[_REQUEST_JSONKEY_IS_FREE_APP] = (Int32)args[3];
            Send(Game.Conf.ConfigWebApis.WebApiID.BillingPurchase, data);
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
    } // class BillingPurchaseRequest

} // namespace Game.Play.Billing
