// Stand-in for Prime31's Google Play billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). Not rebuilt: billing is supported, the inventory lists the SKUs asked for with
// no purchases, and a purchase fails as cancelled (unpaid) unless a test called
// GoogleIAB.TestAllowNextPurchase() first.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class GooglePurchase
    {
        public string productId;
        public string developerPayload;
    }

    public class GoogleSkuInfo
    {
        public string productId;
    }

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

        internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
        internal static void PurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
        internal static void PurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }
        internal static void ConsumeSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
        internal static void ConsumeFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
    }

    public static class GoogleIAB
    {
        // Google Play's response code for a purchase the user cancelled.
        public const int ResponseUserCanceled = 1;

        static bool allowNextPurchase;
        static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

        /// <summary>Test hook: the next purchaseProduct succeeds (is paid) instead of failing as cancelled.</summary>
        public static void TestAllowNextPurchase()
        {
            allowNextPurchase = true;
        }

        public static void init(string publicKey)
        {
            GoogleIABManager.BillingSupported();
        }

        public static void queryInventory(string[] skus)
        {
            List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
            foreach (string sku in skus)
                infos.Add(new GoogleSkuInfo { productId = sku });
            GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(owned), infos);
        }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            if (!allowNextPurchase)
            {
                GoogleIABManager.PurchaseFailed("User canceled", ResponseUserCanceled);
                return;
            }
            allowNextPurchase = false;
            GooglePurchase purchase = new GooglePurchase { productId = sku, developerPayload = developerPayload };
            owned.Add(purchase);
            GoogleIABManager.PurchaseSucceeded(purchase);
        }

        public static void consumeProduct(string sku)
        {
            GooglePurchase purchase = owned.Find(p => p.productId == sku);
            if (purchase == null)
            {
                GoogleIABManager.ConsumeFailed("Item not owned: " + sku);
                return;
            }
            owned.Remove(purchase);
            GoogleIABManager.ConsumeSucceeded(purchase);
        }
    }
}
