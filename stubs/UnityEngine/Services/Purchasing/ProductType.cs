// Stand-in of the Unity engine: UnityEngine.Purchasing.ProductType (kind of product sold).
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }
}
