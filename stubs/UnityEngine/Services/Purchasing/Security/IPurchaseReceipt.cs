// Stand-in of the Unity engine: UnityEngine.Purchasing.Security.IPurchaseReceipt (one product of a validated receipt).
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }
}
