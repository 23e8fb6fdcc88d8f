// Stand-in of the Unity engine: UnityEngine.Purchasing.ProductDefinition (keeps the product id).
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
        }

        public string id { get; private set; }
    }
}
