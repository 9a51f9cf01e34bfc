/*
 * Reports a status change for an earlier trade to the billing web API. It posts the account,
 * platform, trade number and a status string.
 */
using Newtonsoft.Json.Linq;
using System;
using Game.Core.WebApi;
using Game.Conf;

namespace Game.Play.Billing {

    public sealed class BillingPurchaseUpdateRequest : BillingWebRequest {

        private const string _REQUEST_JSONKEY_ACC = "acc";
        private const string _REQUEST_JSONKEY_PLATFORM = "platform";
        private const string _REQUEST_JSONKEY_TRADE_NO = "tradeNo";
        private const string _REQUEST_JSONKEY_STATUS = "status";

        public BillingPurchaseUpdateRequest(UInt64 id, Single timeout)
            : base(id, timeout) {
        }

        protected override void OnExecute(params Object [] args) {
            JObject data = new JObject();
            data[_REQUEST_JSONKEY_ACC] = (String) args[0];
            data[_REQUEST_JSONKEY_PLATFORM] = (Int32) args[1];
            // args[2] and args[3] are strings: the trade number and the new status.
            data[_REQUEST_JSONKEY_TRADE_NO] = (String) args[2];
            data[_REQUEST_JSONKEY_STATUS] = (String) args[3];
            Send(Game.Conf.ConfigWebApis.WebApiID.BillingPurchaseUpdate, data);
        }

        protected override WebApiException OnApiOk(JObject data) {
            // The reply body is ignored, so any OK answer from the web API counts as success for
            // this request.
            return null;
        }
    } // class BillingPurchaseUpdateRequest

} // namespace Game.Play.Billing
