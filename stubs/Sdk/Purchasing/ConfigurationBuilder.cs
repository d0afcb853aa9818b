// Stand-in for Unity IAP's UnityEngine.Purchasing.ConfigurationBuilder (the products a game asks the store for).
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder(IPurchasingModule module)
        {
            this.module = module;
        }

        public IPurchasingModule module { get; private set; }

        /// <summary>
        /// Only the first module is kept and rest is ignored, while Unity IAP hands every module
        /// given here to its purchasing factory.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            if (first == null)
                throw new ArgumentNullException("first");
            return new ConfigurationBuilder(first);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return AddProduct(id, type, null);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, string storeSpecificId)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentException("Product id must not be empty");
            products.Add(new ProductDefinition(id, storeSpecificId ?? id, type));
            return this;
        }


        internal List<ProductDefinition> definitions
        {
            get { return products; }
        }
    }
}
