/*
 * Three after-purchase rules: removeAfterBuy (0), blockAfterBuy and multiplyTimeBuy.
 */
namespace DB.PremiumShop.Actions
{
    public enum BoughtType
    {
        removeAfterBuy,
        blockAfterBuy,
        multiplyTimeBuy
    }
}
