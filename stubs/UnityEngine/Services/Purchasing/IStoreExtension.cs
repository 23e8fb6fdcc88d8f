// Stand-in of the Unity engine: UnityEngine.Purchasing.IStoreExtension (marker of the store-specific extensions).
namespace UnityEngine.Purchasing
{
    public interface IStoreExtension
    {
    }
}
