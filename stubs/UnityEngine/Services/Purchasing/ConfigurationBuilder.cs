// Stand-in of the Unity engine: UnityEngine.Purchasing.ConfigurationBuilder (keeps the products the game declares).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// The module is ignored, unlike Unity.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(definition => definition.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }
}
