/*
 * Declares four consumable resource products. Each passes a store id, a unified name and a value
 * to ConsumableProduct, and StoreManager registers each one in its catalog.
 */
using UnityEngine.Purchasing;
using DB.Progress.MetaData;

namespace DB.IAP.Products.Resources
{
    public class Metall_20 : ConsumableProduct
    {
        public Metall_20()
            : base("res_metall_20_0", "Resource.Metall.20", 2.5f)
        {
        }
    }

    public class Alum_20 : ConsumableProduct
    {
        public Alum_20()
            : base("res_alum_20_0", "Resource.Aluminum.20", 2.5f)
        {
        }
    }

    public class Plastic_10 : ConsumableProduct
    {
        public Plastic_10()
            : base("res_plastic_10_0", "Resource.Plastic.10", 2.5f)
        {
        }
    }

    /// <summary>
    /// Pack_1 is the one resource product with a value of 7 rather than 2.5.
    /// </summary>
    public class Pack_1 : ConsumableProduct
    {
        public Pack_1()
            : base("res_pack_1_0", "Resource.Pack.1", 7)
        {
        }

    }
}
