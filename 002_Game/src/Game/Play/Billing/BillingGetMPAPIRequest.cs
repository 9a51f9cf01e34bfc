/*
 * Asks the billing web API for a URL, sending the caller's session, account and display options to
 * an endpoint ID the caller chooses. OnExecute packs six positional arguments, the last of which
 * names the endpoint. OnApiOk copies the "url" field into url, or returns a BillingException when
 * the field is absent.
 */
using Newtonsoft.Json.Linq;
using System;
using Game.Core.WebApi;
using Game.Conf;
using UnityEngine;
using Object = System.Object;
using Game.Core.Conf;

namespace Game.Play.Billing {

    public sealed class BillingGetMPApiRequest : BillingWebRequest {

        private const string _REQUEST_JSONKEY_SID = "sid";
        private const string _REQUEST_JSONKEY_ACC = "acc";
        private const string _REQUEST_JSONKEY_PLATFORM = "platform";
        private const string _REQUEST_JSONKEY_SHOWHEADER = "showHeader";
        private const string _REQUEST_JSONKEY_LOCATION = "location";
        private const string _RESPONSE_JSONKEY_URL = "url";

        private const Int32 _ERRNO_READ_DATA_FAILED = 19;

        public BillingGetMPApiRequest(UInt64 id, Single timeout)
            : base(id, timeout) {
        }
        public String url { get; private set; }
        public String time { get; private set; }

        protected override void OnExecute(params Object [] args) {
            JObject data = new JObject();
            data[_REQUEST_JSONKEY_SID] = (Int32) args[0];
            data[_REQUEST_JSONKEY_ACC] = (String) args[1];
            data[_REQUEST_JSONKEY_PLATFORM] = (Int32) args[2];
            data[_REQUEST_JSONKEY_SHOWHEADER] = (Boolean)args[3];
            data[_REQUEST_JSONKEY_LOCATION] = (Int32)args[4];
            // args[5] is a boxed Int32 cast to the endpoint enum, so this one request class serves
            // whichever billing endpoint the caller names.
            var apiId = (ConfigWebApis.WebApiID)((Int32)args[5]);
            Send(apiId, data);
        }

        protected override WebApiException OnApiOk(JObject data) {

            // 信息缺失时返回错误
            if(data.Property(_RESPONSE_JSONKEY_URL) == null) {
                    return new BillingException(_ERRNO_READ_DATA_FAILED);
            }

            url = (String) data[_RESPONSE_JSONKEY_URL];
            return null;
        }
    } // class BillingGetMPApiRequest

} // namespace Game.Play.Billing
