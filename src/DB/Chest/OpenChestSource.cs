/*
 * The four sources a chest can be opened from, such as premShop or storage.
 */
namespace DB.Chest
{
    public enum OpenChestSource
    {
        action,
        premShop,
        freeChest,
        storage
    }
}
