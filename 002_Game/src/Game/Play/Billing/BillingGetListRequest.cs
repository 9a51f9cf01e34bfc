/*
 * Requests the billing product catalogue and turns the reply into an array of product entries.
 * OnExecute puts the caller's platform and app type into a JSON body and posts it through the
 * shared billing Send. When the web API answers OK, OnApiOk parses the "list" field into
 * ProductList. A null return reports success, and a BillingException reports an unreadable reply.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using TitanUtil;
using Game.Core.WebApi;
using Game.Conf;


namespace Game.Play.Billing {

    public sealed class BillingGetListRequest : BillingWebRequest {
      
        private const string _REQUEST_JSONKEY_PLATFORM = "platform";
        private const string _RESPONSE_JSONKEY_LIST = "list";
        private const string _REQUEST_JSONKEY_IS_FREE_APP = "app_type";

        private const Int32 _ERRNO_READ_DATA_FAILED = 19;

        public BillingGetListRequest(UInt64 id, Single timeout)
            : base(id, timeout) {
        }

        public ProductItem[] ProductList { get; private set; }

        protected override void OnExecute(params Object[] args) {
            JObject data = new JObject();
            // args[0] is the platform and args[1] the app type, both boxed Int32 values; any other
            // boxed type makes the cast throw.
            data[_REQUEST_JSONKEY_PLATFORM] = (Int32)args[0];
            data[_REQUEST_JSONKEY_IS_FREE_APP] = (Int32)args[1];
            Send(Game.Conf.ConfigWebApis.WebApiID.BillingGetList, data);
        }

        protected override WebApiException OnApiOk(JObject data) {
            // Cleared first, so a failed parse leaves ProductList null rather than holding an
            // earlier reply's list.
            ProductList = null;
            try {
                // A missing "list" key makes the indexer return null and ToString throw, so that
                // case reaches the catch just like a malformed array.
                ProductList = JsonConvert.DeserializeObject<ProductItem[]>(data[_RESPONSE_JSONKEY_LIST].ToString());
            }
            catch(Exception ex) {
                Log.Error("convert web response data get error: {0}", ex.ToString());
                return new BillingException(_ERRNO_READ_DATA_FAILED);
            }
            return null;
        }

        //
        // List item class
        //
        public class ProductItem {
            public Int32 key;
            public String productID;
            public Int32 itemID;
            public Int32 amount;
            public Int32 extraItemID;
            public Int32 extraAmount;
            public Int32 mailID;
            public Int32 mailItemID;
            public Int32 mailItemAmount;
            public String icon;
            public Single price;

            public ProductItem() {
            }

            /// <summary>
            /// True only when all three mail values are positive; for example mailID 3, mailItemID
            /// 0 and mailItemAmount 1 give false.
            /// </summary>
            public Boolean HasMailItem() {
                return mailID > 0 && mailItemID > 0 && mailItemAmount > 0;
            }
        }

    } // class BillingGetListRequest

} // namespace Game.Play.Billing
