// Stand-in of the Unity engine: UnityEngine.Purchasing.IAppleExtensions (restoring Apple purchases).
using System;

namespace UnityEngine.Purchasing
{
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }
}
