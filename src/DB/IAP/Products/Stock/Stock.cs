/*
 * Declares two consumable gold stock products, each giving ConsumableProduct its store id, unified
 * name and value; StoreManager registers both.
 */
using UnityEngine.Purchasing;
namespace DB.IAP.Products.Stock
{
    public class Gold_2500_0 : ConsumableProduct
    {
        public Gold_2500_0()
            : base("stock_gold_2500_0",
                   "Stock.Gold.2500",
                   7)
        {
        }
    }

    public class Gold_500_0 : ConsumableProduct
    {
        public Gold_500_0()
            : base("stock_gold_500_0",
                   "Stock.Gold.500",
                   2)
        {
        }
    }
}
