/*
 * Runs the gem purchase path through PlayerBilling's web requests and BillingPlatform, against a
 * local WebServer started for each test. The constructor points the game configs at that server,
 * places a ConfigBilling asset into ConfigManager by reflection on private fields, and sets the
 * account. Dispose resets the static purchase switch, then undoes the setup. ListProducts and
 * Order are the shared first steps: fetch the product list, ask the store for the same ids, then
 * order by product key.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Game.Conf;
using Game.Core.Asset;
using Game.Core.Billing;
using Game.Core.Conf;
using Game.Core.WebApi;
using Game.Play;
using Game.Play.Billing;
using Server;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Job: buy gems; the billing sub-scene's chain, from the class its panel calls on: PlayerBilling's web
    // requests to the stand-in web server (product list, order, verify, trade update) and BillingPlatform over
    // the Google billing stand-in, which answers unpaid. No purchase is credited unless the server verifies it.
    public class BillingTests : FreshEngine
    {
        const string Rsa = "test-rsa-key";

        readonly WebServer _web = new WebServer();
        readonly PlayerBilling _billing;
        readonly BillingPlatform _platform = new BillingPlatform();
        readonly bool _isFreeApp;

        public BillingTests()
        {
            _web.Start(GameConfigs.FreePort());
            GameConfigs.Install(_web.Root + "version", _web.Root);
            var billingConfig = ScriptableObject.CreateInstance<ConfigBilling>();
            billingConfig.GoogleIABRsa = Rsa;
            var asset = new ConfigAsset(typeof(ConfigBilling).Name);
            // The private fields _configLoaded and _configAssets are looked up by name. If either
            // is renamed, GetField returns null and the constructor throws, which fails every test
            // here.
            typeof(ConfigAsset).GetField("_configLoaded", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(asset, new AssetData(billingConfig, typeof(ConfigBilling).Name));
            ((Dictionary<Type, ConfigAsset>)typeof(ConfigManager).GetField("_configAssets", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(ConfigManager.Instance))[typeof(ConfigBilling)] = asset;

            Player.Instance.PlayerAcc.Acc = "acc1";
            _billing = Player.Instance.PlayerBilling;
            // The free-app flag is read once from the setup config and passed to the product list,
            // order and verify requests.
            _isFreeApp = ConfigManager.Instance.GetConfig<ConfigSetup>().Runtime.IsFreeApp;
        }

        public override void Dispose()
        {
            // TestPurchasesSucceed is static, so it is reset here after any test that set it.
            GoogleIAB.TestPurchasesSucceed = false;
            _platform.Dispose();
            _web.Stop();
            GameConfigs.Uninstall();
            base.Dispose();
        }

        /// <summary>The product list from the web server, then the store's own list for its product ids.</summary>
        BillingGetListRequest.ProductItem ListProducts()
        {
            BillingGetListRequest list = Done(_billing.SendWebProductList((int)_platform.Platform, _isFreeApp), "the product list");
            Assert.Null(list.Error);
            // The store is asked only for the ids the web server listed, and its first sku must
            // match the first listed product.
            _platform.ProductIDs = Array.ConvertAll(list.ProductList, item => item.productID);
            Player.Instance.StartCoroutine(_platform.RequestProductList(ConfigManager.Instance.GetConfig<ConfigBilling>().GoogleIABRsa, _platform.ProductIDs));
            Until(() => _platform.Skus != null, "the store's products");
            Assert.True(_platform.IsSupport);
            Assert.Equal(list.ProductList[0].productID, _platform.Skus[0].productId);
            return list.ProductList[0];
        }

        BillingPurchaseRequest Order(int key)
        {
            return Done(_billing.SendWebPurchase(Player.Instance.PlayerAcc.Acc, (int)_platform.Platform, key, _isFreeApp), "the order");
        }

        [Fact]
        public void APurchaseOfGemsIsRefusedBecauseTheStoreIsNotPaid()
        {
            BillingGetListRequest.ProductItem product = ListProducts();
            BillingPurchaseRequest order = Order(product.key);
            Assert.Null(order.Error);
            Assert.Equal(product.productID, order.productID);

            // Without TestPurchasesSucceed the store answers with error 1 and no purchase, but it
            // still records the trade number.
            BillingPlatformPurchaseRequest paid = Done(_platform.Purchase(order.productID, order.tradeNo), "the store");
            Assert.Equal(1, paid.Error.No);
            Assert.Null(paid.purchase);
            Assert.Null(_platform.PurchaseData);
            Assert.Equal(order.tradeNo, _platform.TradeNo);

            // The failure is reported as a trade update carrying the error text, and the web
            // server accepts it.
            BillingPurchaseUpdateRequest update = Done(_billing.SendWebPurchaseUpdate(Player.Instance.PlayerAcc.Acc, (int)_platform.Platform,
                order.tradeNo, paid.Error.ToString()), "the trade update");
            Assert.Null(update.Error);
        }

        [Fact]
        public void APurchaseTheStoreCallsPaidStillFailsTheServersVerify()
        {
            BillingPurchaseRequest order = Order(ListProducts().key);
            // Even a purchase the store reports as paid, whose JSON carries the trade number, is
            // rejected by the server's verify with the not-paid code, and no trade number is set.
            GoogleIAB.TestPurchasesSucceed = true;
            BillingPlatformPurchaseRequest paid = Done(_platform.Purchase(order.productID, order.tradeNo), "the store");
            Assert.Null(paid.Error);
            Assert.Contains(order.tradeNo, paid.purchase.originalJson);

            BillingPurchaseVerifyRequest verify = _billing.SendWebPurchaseVerify(_web.GameServerId, Player.Instance.PlayerAcc.Acc,
                (int)_platform.Platform, _isFreeApp, paid.purchase.signature, paid.purchase.originalJson);
            Done(verify, "the verify");
            Assert.Equal(WebApiExceptionNo.WEB_API_ERRNO, verify.Error.No);
            Assert.EndsWith("number " + WebServer.ERRNO_NOT_PAID, verify.Error.Message);
            Assert.Null(verify.tradeNo);
        }

        [Fact]
        public void AnOrderForAnUnlistedKeyAndAnUpdateOfAnUnknownTradeAreRefused()
        {
            // Key 99 is not in the product list, so the order fails with product-not-found and has
            // no trade number. An update for a trade the server never issued fails with
            // trade-not-found.
            BillingPurchaseRequest order = Order(99);
            Assert.Equal(WebApiExceptionNo.WEB_API_ERRNO, order.Error.No);
            Assert.EndsWith("number " + WebServer.ERRNO_PRODUCT_NOT_FOUND, order.Error.Message);
            Assert.Null(order.tradeNo);

            BillingPurchaseUpdateRequest update = Done(_billing.SendWebPurchaseUpdate(Player.Instance.PlayerAcc.Acc, (int)_platform.Platform,
                "no-such-trade", "failed"), "the trade update");
            Assert.EndsWith("number " + WebServer.ERRNO_TRADE_NOT_FOUND, update.Error.Message);
        }
    }
}
