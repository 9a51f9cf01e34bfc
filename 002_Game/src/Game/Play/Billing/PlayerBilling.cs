/*
 * Starts billing web requests as managed async operations with a 7f timeout. The requests are
 * product list, purchase, purchase verification, purchase status update, and two variants of the
 * same MP request that differ only in a flag and the web API id. Each method creates the operation
 * and executes it with positional arguments only if creation reported no error. It then returns
 * the operation so the caller can wait for the result. The free-app flag is always sent as 1 or 0.
 */
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.WebApi;
using Game.Conf;
using System.Collections.Generic;

namespace Game.Play.Billing
{
    public sealed class PlayerBilling
    {
        public PlayerBilling()
        {

        }

        public BillingGetListRequest SendWebProductList(int platform, bool isFreeApp)
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BillingGetListRequest>(7f);
            if (op.Error == null)
            {
                op.Execute(platform, isFreeApp ? 1 : 0);
            }
            return op;
        }

        public BillingPurchaseRequest SendWebPurchase(string acc, int platform, int key, bool isFreeApp)
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BillingPurchaseRequest>(7f);
            if (op.Error == null)
            {
                op.Execute(acc, platform, key, isFreeApp ? 1 : 0);
            }
            return op;
        }

        /// <summary>
        /// Extra args are appended after sid, acc, platform and the free-app flag, so those four
        /// keep fixed positions. A null args array sends only the four.
        /// </summary>
        public BillingPurchaseVerifyRequest SendWebPurchaseVerify(int sid, string acc, int platform, bool isFreeApp, params object[] args)
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BillingPurchaseVerifyRequest>(7f);
            if (op.Error == null)
            {
                var reqArgs = new List<object>() { sid, acc, platform, isFreeApp ? 1 : 0 };
                if (args != null)
                {
                    for (int i = 0; i < args.Length; i++)
                    {
                        reqArgs.Add(args[i]);
                    }
                }
                op.Execute(reqArgs.ToArray());
            }
            return op;
        }

        public BillingPurchaseUpdateRequest SendWebPurchaseUpdate(string acc, int platform, string tradeNo, string status)
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BillingPurchaseUpdateRequest>(7f);
            if (op.Error == null)
            {
                op.Execute(acc, platform, tradeNo, status);
            }
            return op;
        }

        /// <summary>
        /// Passes true and BillingGetMPPrepay where SendWebGetMPReport passes false and
        /// BillingGetMPReport. The 0 between them is sent unchanged by both.
        /// </summary>
        public BillingGetMPApiRequest SendWebGetMPPrepay(int sid, string acc, int platform)
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BillingGetMPApiRequest>(7f);
            if (op.Error == null)
            {
                op.Execute(sid, acc, platform, true,
                           0, ConfigWebApis.WebApiID.BillingGetMPPrepay);
            }
            return op;
        }

        public BillingGetMPApiRequest SendWebGetMPReport(int sid, string acc, int platform)
        {
            var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BillingGetMPApiRequest>(7f);
            if (op.Error == null)
            {
                op.Execute(sid, acc, platform, false,
                           0, ConfigWebApis.WebApiID.BillingGetMPReport);
            }
            return op;
        }
    }

}
