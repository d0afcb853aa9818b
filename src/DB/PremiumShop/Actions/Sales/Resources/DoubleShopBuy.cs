/*
 * Resource sale that reports a count of 2 for every resource ID.
 */
namespace DB.PremiumShop.Actions.Sales.Resources
{
    public class DoubleShopBuy : ResourceOffer, IResourcesSale
    {
        public DoubleShopBuy() : base(ShopActionID.cars_sale_resourced_double, true, BoughtType.multiplyTimeBuy)
        { }

        public int CheckCarResourceCount(DB.ResourceID resourceID)
        {
            return 2;
        }
    }
}
