// Stand-in for the Google in-app billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo): billing works, but nothing is paid.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public static class GoogleIAB
{
    /// <summary>The response of a store left without paying.</summary>
    private const int NotPaidResponse = 1;

    /// <summary>
    /// For a test's own call only, off by default: while set, purchaseProduct succeeds as if the buyer had paid.
    /// No game code or setting touches it.
    /// </summary>
    public static bool TestPurchasesSucceed;

    private static readonly List<GooglePurchase> _owned = new List<GooglePurchase>();

    /// <summary>Reports billing as supported.</summary>
    public static void init(string publicKey)
    {
        GoogleIABManager.RaiseBillingSupported();
    }

    /// <summary>Answers with the products asked for, and no purchases.</summary>
    public static void queryInventory(string[] skus)
    {
        List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
        foreach (string sku in skus)
        {
            infos.Add(new GoogleSkuInfo(sku));
        }
        GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), infos);
    }

    /// <summary>Fails, because the stand-in's buyer pays nothing, unless a test has set TestPurchasesSucceed.</summary>
    public static void purchaseProduct(string sku, string developerPayload)
    {
        if (!TestPurchasesSucceed)
        {
            GoogleIABManager.RaisePurchaseFailed("The purchase of " + sku + " was not paid.", NotPaidResponse);
            return;
        }
        GooglePurchase purchase = new GooglePurchase(sku, developerPayload);
        _owned.Add(purchase);
        GoogleIABManager.RaisePurchaseSucceeded(purchase);
    }

    /// <summary>Uses up each product bought; a product not bought fails.</summary>
    public static void consumeProducts(string[] skus)
    {
        foreach (string sku in skus)
        {
            GooglePurchase purchase = _owned.Find(p => p.productId == sku);
            if (purchase == null)
            {
                GoogleIABManager.RaiseConsumePurchaseFailed("The product " + sku + " is not owned.");
                continue;
            }
            _owned.Remove(purchase);
            GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
        }
    }
}

/// <summary>The plug-in's answers, as events.</summary>
public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void RaiseBillingSupported()
    {
        billingSupportedEvent?.Invoke();
    }

    internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        queryInventorySucceededEvent?.Invoke(purchases, skus);
    }

    internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
    {
        purchaseSucceededEvent?.Invoke(purchase);
    }

    internal static void RaisePurchaseFailed(string error, int response)
    {
        purchaseFailedEvent?.Invoke(error, response);
    }

    internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
    {
        consumePurchaseSucceededEvent?.Invoke(purchase);
    }

    internal static void RaiseConsumePurchaseFailed(string error)
    {
        consumePurchaseFailedEvent?.Invoke(error);
    }
}

/// <summary>A purchase: its product, the store's record of it (JSON) and the record's signature.</summary>
public class GooglePurchase
{
    public GooglePurchase(string productId, string developerPayload)
    {
        this.productId = productId;
        originalJson = JsonConvert.SerializeObject(new { productId, developerPayload });
        signature = string.Empty;
    }

    public string productId { get; set; }
    public string originalJson { get; set; }
    public string signature { get; set; }
}

/// <summary>A product on sale; the stand-in knows only its id, which is also its title.</summary>
public class GoogleSkuInfo
{
    public GoogleSkuInfo(string productId)
    {
        this.productId = productId;
        title = productId;
        price = string.Empty;
    }

    public string productId { get; set; }
    public string title { get; set; }
    public string price { get; set; }
}
