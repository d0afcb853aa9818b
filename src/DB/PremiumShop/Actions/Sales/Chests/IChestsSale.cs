/*
 * Returns the Sale that applies to a given ChestType.
 */
using DB.PremiumShop.Actions;

namespace DB.PremiumShop.Actions.Sales.Chests
{
    public interface IChestsSale
    {
        Sale CheckChestSale(DB.Chest.ChestType chestType);
    }
}
