/*
 * Seven premium shop partitions, numbered 0 to 6 in declaration order.
 */
namespace DB.GUI.PremiumShop
{
    public enum ShopPartition
    {
        resources,
        gold,
        silver,
        silverConverter,
        chests,
        specialOffet,
        auto
    }
}
