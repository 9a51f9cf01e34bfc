/*
 * Wraps Google in-app billing events into pollable async requests for the support check, inventory
 * query, purchase and consumption. Each operation method creates a request through AsyncOpManager,
 * stores it in a per-kind field, then starts the matching GoogleIAB call. The static
 * GoogleIABManager handlers subscribed in the constructor complete that stored request and clear
 * the field. While a request of one kind is pending, further calls of that kind return the same
 * object instead of starting another call. RequestProductList chains the support check and the
 * inventory query in one coroutine and publishes the outcome through properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Common;

namespace Game.Core.Billing
{
    public sealed class BillingPlatform : IDisposable
    {
        #region Public

        public BillingPlatformType Platform { get; private set; } // 平台类型

        public bool IsSupport { get; private set; } // 是否支持
        public string[] ProductIDs { get; set; } // 产品ID

        /// <summary>
        /// Kept in PlayerPrefs under a fixed key rather than in a field, so the current trade
        /// number survives an app restart and every get or set goes through PlayerPrefs.
        /// </summary>
        public string TradeNo // 交易ID
        {
            get { return UnityEngine.PlayerPrefs.GetString("UJTradeNO"); } 
            private set { UnityEngine.PlayerPrefs.SetString("UJTradeNO", value);} 
        }

		/// <summary>
		/// Stores the trade number and then clears PurchaseData, so data from an earlier purchase
		/// never sits beside a new trade number.
		/// </summary>
		private void CreateNewTrade(string tradeNo) // 创建交易
		{
            TradeNo = tradeNo;
            OnCreateNewTrade();
		}

        public void FinishedTrade()
        {
            TradeNo = null;
        }

        /// <summary>
        /// Skus is filled only when the inventory query reported no unconsumed purchases; otherwise
        /// UnConsumedPurchase holds those purchases and Skus is null.
        /// </summary>
        public List<GoogleSkuInfo> Skus { get; private set; } // Google 商店能够提供的产品列表
        public GooglePurchase PurchaseData { get; set; }  // 交易完成的数据
        public List<GooglePurchase> UnConsumedPurchase { get; private set; } // 未完成的交易

        private void OnCreateNewTrade()
        {
            PurchaseData = null; // 创建新的交易时将上一次交易的数据清空
        }
        #endregion

        #region Private

        private const float PURCHASE_TIMEOUT = 36000;

        /// <summary>
        /// Each field holds the pending request of its kind. It is set when the operation starts
        /// and cleared by the matching success or failure handler, which is how a repeat call knows
        /// to reuse it.
        /// </summary>
        private BillingPlatformRequest _supportReq; // 是否支持结果回调
        private BillingPlatformInventoryRequest _inventoryReq; // 获取产品列表结果回调
        private BillingPlatformPurchaseRequest _purchaseReq; // 购买产品结果回调
        private BillingPlatformConsumeRequest _consumeReq; // 消费产品结果回调
        #endregion

        #region Interface Method

        /// <summary>
        /// The handlers go onto static GoogleIABManager events, which keep this instance reachable
        /// and keep calling it until Dispose removes them; the subscriptions here and the removals
        /// in Dispose must stay in step.
        /// </summary>
        public BillingPlatform()
        {
            Platform = BillingPlatformType.ANDROID;

            // 注册事件回调函数
            GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailedEvent;
        }

        public void Dispose()
        {
            // 不再回调
            GoogleIABManager.billingSupportedEvent -= BillingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent -= BillingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent -= QueryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= PurchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent -= PurchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent -= ConsumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent -= ConsumePurchaseFailedEvent;
        }

        /// <summary>
        /// The caller must drive this coroutine to completion. It yields no result itself, so
        /// outcomes are read afterwards from IsSupport, Skus and UnConsumedPurchase. A missing key,
        /// a missing product list or any request error stops it early.
        /// </summary>
        public IEnumerator RequestProductList(string rsa, string[] productIDs)
        {
            // 支持性检测
            IsSupport = false;
            Skus = null;
            var req = Support(rsa);
            if (req == null) { yield break; }
            // Polls once per resume until the request reports that it is done.
            while (!req.IsDone) { yield return null; }
            if (req.Error != null) { yield break; }
            IsSupport = true;

            // 获取可用产品列表
            var req2 = QueryInventory(productIDs);
            if (req2 == null) { yield break; }
            while (!req2.IsDone) { yield return null; }
            if (req2.Error != null) { yield break; }

            // 优先处理未完成的订单
            if (req2.purchases.Count == 0)
            {
                Skus = req2.skus; // 给予可购买的产品信息
                UnConsumedPurchase = null;
            }
            else
            {
                Skus = null;
                UnConsumedPurchase = req2.purchases; // 给予未完成的订单信息
            }
        }
        #endregion

        #region Algrithm

        /// <summary>
        /// Returns null for an empty key without starting anything. Only a call that creates a new
        /// request invokes GoogleIAB.init; a caller arriving while one is pending shares that
        /// request.
        /// </summary>
        private BillingPlatformRequest Support(string rsa)
        {
            if (string.IsNullOrEmpty(rsa))
            {
                TitanUtil.Log.Error("google rsa is empty.");
                return null;
            }

            if (_supportReq != null)
            {
                return _supportReq;
            }

            // 7f is passed as the request's timeout argument, and the request is stored before
            // init so that a handler raised during init can find it.
            var req = AsyncOpManager.Instance.CreateManagedAsyncOp<BillingPlatformRequest>(7f);
            _supportReq = req;

            // 可以购买检测
            GoogleIAB.init(rsa);

            return req;
        }

        /// <summary>
        /// Follows the same pattern as Support: null for a missing array, reuse of a pending
        /// request, otherwise a new request followed by GoogleIAB.queryInventory.
        /// </summary>
        private BillingPlatformInventoryRequest QueryInventory(string[] productIDs)
        {
            if (productIDs == null)
            {
                TitanUtil.Log.Error("productIDs is empty");
                return null;
            }

            if (_inventoryReq != null)
            {
                return _inventoryReq;
            }

            var req = AsyncOpManager.Instance.CreateManagedAsyncOp<BillingPlatformInventoryRequest>(7f);
            _inventoryReq = req;

            GoogleIAB.queryInventory(productIDs);

            return req;
        }

        /// <summary>
        /// Records tradeNo as the current trade, then returns null if either argument is empty.
        /// Otherwise the trade number goes to GoogleIAB.purchaseProduct together with the product
        /// ID.
        /// </summary>
        public BillingPlatformPurchaseRequest Purchase(string productID, string tradeNo)
        {
            CreateNewTrade(tradeNo);

            if (string.IsNullOrEmpty(productID))
            {
                TitanUtil.Log.Error("productID is empty");
                return null;
            }
            if (string.IsNullOrEmpty(tradeNo))
            {
                TitanUtil.Log.Error("tradeNo is empty");
                return null;
            }

            if (_purchaseReq != null)
            {
                return _purchaseReq;
            }

            var req = AsyncOpManager.Instance.CreateManagedAsyncOp<BillingPlatformPurchaseRequest>(7f);
            _purchaseReq = req;

            GoogleIAB.purchaseProduct(productID, tradeNo);

            return req;
        }

        /// <summary>
        /// Consumes all the given product IDs with one GoogleIAB call and one request; only a null
        /// array is rejected, not an empty one.
        /// </summary>
        public BillingPlatformConsumeRequest ConsumePurchase(string[] productIDs)
        {
            if (productIDs == null)
            {
                TitanUtil.Log.Error("productIDs is empty");
                return null;
            }

            if (_consumeReq != null)
            {
                return _consumeReq;
            }

            var req = AsyncOpManager.Instance.CreateManagedAsyncOp<BillingPlatformConsumeRequest>(7f);
            _consumeReq = req;

            GoogleIAB.consumeProducts(productIDs);

            return req;
        }
        #endregion

        #region Response Callback

        /// <summary>
        /// Each handler completes the stored request and nulls the field, so the next call of that
        /// kind starts a new request; an event that arrives with no pending request is ignored.
        /// </summary>
        private void BillingSupportedEvent()
        {
            if (_supportReq != null)
            {
                _supportReq.Done(null);
                _supportReq = null;
            }
        }

        private void BillingNotSupportedEvent(string error)
        {
            if (_supportReq != null)
            {
                // Error number 1 formats as a Google message, reading as (0x0001) Google iab
                // error: followed by the plugin's text.
                _supportReq.Done(new BillingPlatformException(1, error));
                _supportReq = null;
            }
        }

        private void QueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            // Both lists are logged through the Prime31 utility before the request is completed.
            Prime31.Utils.logObject(purchases);
            Prime31.Utils.logObject(skus);

            if (_inventoryReq != null)
            {
                _inventoryReq.Done(purchases, skus);
                _inventoryReq = null;
            }
        }

        private void QueryInventoryFailedEvent(string error)
        {
            if (_inventoryReq != null)
            {
                _inventoryReq.Done(new BillingPlatformException(1, error));
                _inventoryReq = null;
            }
        }

        /// <summary>
        /// Subscribed but empty: a purchase request completes only through the succeeded and failed
        /// events.
        /// </summary>
        private void PurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
        {
        }

        private void PurchaseSucceededEvent(GooglePurchase purchase)
        {
            if (_purchaseReq != null)
            {
                _purchaseReq.Done(purchase);
                _purchaseReq = null;
            }
        }

        private void PurchaseFailedEvent(string error, int response)
        {
            if (_purchaseReq != null)
            {
                _purchaseReq.Done(new BillingPlatformException(1, error));
                _purchaseReq = null;
            }
        }

        /// <summary>
        /// The request completes with the first purchase reported, and consume events arriving
        /// after that find no pending request and are dropped.
        /// </summary>
        private void ConsumePurchaseSucceededEvent(GooglePurchase purchase)
        {
            if (_consumeReq != null)
            {
                _consumeReq.Done(purchase);
                _consumeReq = null;
            }
        }

        private void ConsumePurchaseFailedEvent(string error)
        {
            if (_consumeReq != null)
            {
                _consumeReq.Done(new BillingPlatformException(1, error));
                _consumeReq = null;
            }
        }
        #endregion
    }

    // 结果回调
    public class BillingPlatformRequest : AsyncOpBase
    {
        /// <summary>
        /// The id and timeout go straight to AsyncOpBase.
        /// </summary>
        public BillingPlatformRequest(ulong id, float timeout) : base(id, timeout) { }

        #region Interface Method

        /// <summary>
        /// An exception passed to Done takes precedence; with none, the base class's InternalError
        /// is reported.
        /// </summary>
        public override ExceptionBase Error
        {
            get
            {
                return _ex != null ? _ex : InternalError;
            }
        }

        /// <summary>
        /// Stores the exception, where null means success, before calling the base Done, so that
        /// Error is already set when the base completes.
        /// </summary>
        public void Done(BillingPlatformException ex)
        {
            _ex = ex;
            base.Done(null);
        }
        #endregion

        #region Private

        private BillingPlatformException _ex; // 异常
        #endregion
    }
    

    // 异常
    public sealed class BillingPlatformException : ExceptionBase
    {
        public BillingPlatformException(int no, params object[] args) : base(no, args) { }

        /// <summary>
        /// Picks a template by number and inserts args[0]; numbers other than 1 and 2 give an empty
        /// message. With no args, args[0] throws, and the ExceptionBase constructor catches and
        /// logs the error, leaving the message empty.
        /// </summary>
        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case 1: return string.Format("Google iab error: {0}", args[0]);
                case 2: return string.Format("iOS iap error: {0}", args[0]);
            }

            return string.Empty;
        }
    }

    

    // 查询产品和未消费订单结果回调
    public class BillingPlatformInventoryRequest : BillingPlatformRequest
    {
        public BillingPlatformInventoryRequest(ulong id, float timeout) : base(id, timeout) { }

        #region Interface Method

        public List<GooglePurchase> purchases { get; private set; }
        public List<GoogleSkuInfo> skus { get; private set; }

        /// <summary>
        /// base.Done(null) binds to BillingPlatformRequest.Done(BillingPlatformException), so a
        /// success also clears any stored exception.
        /// </summary>
        public void Done(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            this.purchases = purchases;
            this.skus = skus;
            base.Done(null);
        }
        #endregion
    }

    // 购买产品结果回调
    public class BillingPlatformPurchaseRequest : BillingPlatformRequest
    {
        public BillingPlatformPurchaseRequest(ulong id, float timeout) : base(id, timeout) { }

        #region Interface Method

        public GooglePurchase purchase { get; private set; }

        /// <summary>
        /// Called only on success; failures go through the inherited
        /// Done(BillingPlatformException).
        /// </summary>
        public void Done(GooglePurchase purchase)
        {
            this.purchase = purchase;
            base.Done(null);
        }

        #endregion
    }

    // 消费产品结果回调
    public class BillingPlatformConsumeRequest : BillingPlatformRequest
    {
        public BillingPlatformConsumeRequest(ulong id, float timeout) : base(id, timeout) { }

        #region Interface Method

        public GooglePurchase purchase { get; private set; }

        /// <summary>
        /// Uses the same success path as the purchase request, here for consumption results.
        /// </summary>
        public void Done(GooglePurchase purchase)
        {
            this.purchase = purchase;
            base.Done(null);
        }
        #endregion
    }
}
