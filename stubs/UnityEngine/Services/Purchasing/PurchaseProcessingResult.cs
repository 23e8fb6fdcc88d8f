// Stand-in of the Unity engine: UnityEngine.Purchasing.PurchaseProcessingResult (the game's answer to a purchase).
namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }
}
