/*
 * A delegate that takes a RewardItem by ref, so it can change the caller's item in place.
 */
namespace DB.Race
{
    public delegate void RewardProcessingProcessing(ref RewardItem rewarditem);

}
