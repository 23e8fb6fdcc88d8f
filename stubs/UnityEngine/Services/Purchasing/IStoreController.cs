// Stand-in of the Unity engine: UnityEngine.Purchasing.IStoreController (the products and the purchase call).
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }
}
