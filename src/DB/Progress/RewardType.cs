/*
 * Reward kinds numbered 0 to 13; unknown is 0, the default, and LEGACY takes 9, between
 * randomChest and skillPoint.
 */
namespace DB.Progress
{
    public enum RewardType
    {
        unknown = 0,
        resource = 1,
        silver = 2,
        gold = 3,
        fuel = 4,
        collection = 5,
        expa = 6,
        booster = 7,
        randomChest = 8,

        LEGACY =9,

        skillPoint = 10,
        chips = 11,
        chest = 12,
        specialOffer = 13


    }
}
