/*
 * Silver lot indices numbered 1 to 3; zero has no member.
 */
namespace DB.GUI.PremiumShop
{
    public enum SilverLotIndex
    {
        silver_50K = 1,
        silver_200K = 2,
        silver_1M = 3
    }
}
