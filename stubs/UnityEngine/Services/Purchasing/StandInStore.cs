// Stand-in of the Unity engine: the store behind UnityPurchasing; it answers unpaid unless a test's own call set
// UnityPurchasing.TestAnswerPaid, and keeps the transactions it issued (not a Unity type).
using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    internal sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal const string StoreName = "StandInTestStore";
        private static int transactionCount;
        private static readonly HashSet<string> issued = new HashSet<string>();
        private readonly IStoreListener listener;

        internal StandInStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            // Each refusal, including a null or unavailable product, goes to OnPurchaseFailed with
            // PurchasingUnavailable, while Unity reports ProductUnavailable for an unavailable
            // product.
            if (!UnityPurchasing.TestAnswerPaid || product == null || !product.availableToPurchase)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                return;
            }
            string transaction = "standin-" + Interlocked.Increment(ref transactionCount);
            lock (issued)
                issued.Add(transaction);
            JObject payload = new JObject(
                new JProperty("orderId", transaction),
                new JProperty("productId", product.definition.id),
                new JProperty("purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()));
            JObject receipt = new JObject(
                new JProperty("Store", StoreName),
                new JProperty("TransactionID", transaction),
                new JProperty("Payload", new JObject(
                    new JProperty("json", payload.ToString(Newtonsoft.Json.Formatting.None)),
                    new JProperty("signature", string.Empty))));
            product.receipt = receipt.ToString(Newtonsoft.Json.Formatting.None);
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        /// <summary>Whether this store issued the transaction in this run.</summary>
        internal static bool Issued(string transaction)
        {
            lock (issued)
                return transaction != null && issued.Contains(transaction);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        /// <summary>
        /// The callback runs at once, before RestoreTransactions returns, while Unity's Apple
        /// restore answers later from the store.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            // Nothing was bought before: the restore succeeds with no product.
            if (callback != null)
                callback(true);
        }
    }
}
