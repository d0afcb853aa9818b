// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductCollection.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// This stub has no WithStoreSpecificID lookup or set property, unlike Unity IAP's
    /// ProductCollection; lookup is by id only.
    /// </summary>
    public class ProductCollection
    {
        private readonly List<Product> products = new List<Product>();
        private readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        internal void Add(Product product)
        {
            products.Add(product);
            byId[product.definition.id] = product;
        }

        public Product[] all
        {
            get { return products.ToArray(); }
        }

        /// <summary>Null when no product with this id was configured.</summary>
        public Product WithID(string id)
        {
            Product product;
            return byId.TryGetValue(id, out product) ? product : null;
        }
    }
}
