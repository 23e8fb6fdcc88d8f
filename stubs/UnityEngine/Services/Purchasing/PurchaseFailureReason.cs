// Stand-in of the Unity engine: UnityEngine.Purchasing.PurchaseFailureReason (why a purchase failed).
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable
    }
}
