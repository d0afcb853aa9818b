/*
 * Looks up the Sale for a car prefab id, and its IAP sale product string.
 */
using DB.PremiumShop.Actions;

namespace DB.PremiumShop.Actions.Sales.Autodealer
{
    public interface IAutodealerSale
    {
        Sale CheckCarModel(int prefabID);
        string GetIAP_SaleProduct(int prefabID);
    }
}
