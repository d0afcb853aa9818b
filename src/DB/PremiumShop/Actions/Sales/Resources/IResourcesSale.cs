/*
 * Returns an int count for a ResourceID from a resources sale.
 */
using DB.PremiumShop.Actions;

namespace DB.PremiumShop.Actions.Sales.Resources
{
    public interface IResourcesSale
    {
        int CheckCarResourceCount(ResourceID resourceID);
    }
}
