// Stand-in of the Unity engine: UnityEngine.Purchasing.UnityPurchasing (plain: the store answers unpaid; only a test may make it answer paid).
using System.Linq;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        /// <summary>
        /// Test-only switch, set by nothing but a test's own call. False (the default): Initialize
        /// reports OnInitializeFailed(PurchasingUnavailable) at once, so nothing can be bought.
        /// True: Initialize reports OnInitialized with the declared products, and InitiatePurchase
        /// hands the listener a paid product (with a test receipt) through ProcessPurchase.
        /// </summary>
        public static bool TestAnswerPaid;

        static UnityPurchasing()
        {
            // StandInLoop.Reset (between tests) puts the store back to answering unpaid.
            StandInLoop.Resetting += () => TestAnswerPaid = false;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (!TestAnswerPaid)
            {
                Debug.Log("[UnityPurchasing] store unavailable (stand-in): initialisation failed");
                listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                return;
            }
            Product[] products = builder.products
                .Select(definition => new Product(definition, new ProductMetadata("0.99", 0.99m, "USD")) { availableToPurchase = true })
                .ToArray();
            StandInStore store = new StandInStore(listener, new ProductCollection(products));
            listener.OnInitialized(store, store);
        }
    }
}
