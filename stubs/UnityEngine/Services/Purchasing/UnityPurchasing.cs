// Stand-in of the Unity engine: UnityEngine.Purchasing.UnityPurchasing (plain: the store starts with the declared products and
// answers unpaid; only a test may make it answer paid).
using System.Linq;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        /// <summary>
        /// Test-only switch, set by nothing but a test's own call. False (the default): every
        /// purchase fails (OnPurchaseFailed). True: InitiatePurchase hands the listener a paid
        /// product (with a receipt of this store) through ProcessPurchase.
        /// </summary>
        public static bool TestAnswerPaid;

        static UnityPurchasing()
        {
            // StandInLoop.Reset (between tests) puts the store back to answering unpaid.
            StandInLoop.Resetting += () => TestAnswerPaid = false;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Product[] products = builder.products
                .Select(definition => new Product(definition, new ProductMetadata("0.99", 0.99m, "USD")) { availableToPurchase = true })
                .ToArray();
            StandInStore store = new StandInStore(listener, new ProductCollection(products));
            listener.OnInitialized(store, store);
        }
    }
}
