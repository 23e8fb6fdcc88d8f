// Stand-in of the Unity engine: UnityEngine.Purchasing.Security.CrossPlatformValidator (plain: only a receipt that the
// stand-in store issued in this run, which it does only when a test made it answer paid, is valid; any other throws).
using System;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
        /// <summary>
        /// The keys and bundle id are ignored here, while Unity's validator checks receipts against
        /// them.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            JObject receipt;
            try
            {
                receipt = JObject.Parse(unityIAPReceipt ?? string.Empty);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                throw new IAPSecurityException("Receipt is not JSON");
            }
            if ((string)receipt["Store"] != StandInStore.StoreName || !StandInStore.Issued((string)receipt["TransactionID"])
                || receipt["Payload"] == null || receipt["Payload"].Type != JTokenType.Object)
                throw new IAPSecurityException("Receipt was not issued by a store");
            JObject payload = JObject.Parse((string)receipt["Payload"]["json"] ?? "{}");
            return new IPurchaseReceipt[]
            {
                new Receipt((string)receipt["TransactionID"], (string)payload["productId"],
                    DateTimeOffset.FromUnixTimeMilliseconds((long?)payload["purchaseTime"] ?? 0).UtcDateTime)
            };
        }

        private sealed class Receipt : IPurchaseReceipt
        {
            public Receipt(string transactionID, string productID, DateTime purchaseDate)
            {
                this.transactionID = transactionID;
                this.productID = productID;
                this.purchaseDate = purchaseDate;
            }

            public string transactionID { get; private set; }
            public string productID { get; private set; }
            public DateTime purchaseDate { get; private set; }
        }
    }
}
