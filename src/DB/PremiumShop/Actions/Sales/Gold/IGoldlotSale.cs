/*
 * Looks up a gold lot's Sale and its IAP sale product string by lot name.
 */
using DB.PremiumShop.Actions;

namespace DB.PremiumShop.Actions.Sales.Gold
{
    public interface IGoldlotSale
    {
        Sale CheckLot(string lotName);
        string GetIAP_SaleProduct(string lotName);
    }
}
