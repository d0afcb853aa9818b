/*
 * Shows a booster reward as a small card whose icon texture name ends in the numeric booster ID.
 */
using Atlas = LanteTra.UI.Atlas;

namespace DB.Cards
{
    public class BoosterCard : GUI.SmallCard
    {
        public BoosterCard(Progress.Rewards.Boosters reward) : base(reward)
        {
            SetIcon("icon_small", "booster_" + (int)reward.boosterID);
        }
    }
}
