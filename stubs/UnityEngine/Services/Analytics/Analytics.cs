// Stand-in of the Unity engine: UnityEngine.Analytics.Analytics (plain: each hit is written to the log, nothing is sent).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? string.Empty
                : string.Join(", ", eventData.Select(pair => pair.Key + "=" + pair.Value));
            return Hit("CustomEvent " + customEventName + " {" + data + "}");
        }

        /// <summary>
        /// Receipt and signature are not logged.
        /// </summary>
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            return Hit("Transaction " + productId + " " + amount + " " + currency);
        }

        public static AnalyticsResult SetUserGender(Gender gender)
        {
            return Hit("SetUserGender " + gender);
        }

        public static AnalyticsResult SetUserBirthYear(int birthYear)
        {
            return Hit("SetUserBirthYear " + birthYear);
        }

        /// <summary>
        /// Always Ok and only logged; Unity sends it and can report failures.
        /// </summary>
        private static AnalyticsResult Hit(string text)
        {
            Debug.Log("[Analytics] " + text);
            return AnalyticsResult.Ok;
        }
    }
}
