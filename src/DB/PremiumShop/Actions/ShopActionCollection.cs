/*
 * Action groups: premium_shop at 0, ingameAction at 1, and seasonal groups at 10 to 12.
 */
namespace DB.PremiumShop.Actions
{
    public enum ShopActionCollection
    {
        premium_shop =0,
        ingameAction = 1,

        newYear_2019 = 10,
        febrary_2018 = 11,
        easter_2018 = 12
    }
}
