/*
 * Shows a random chest reward as a small card with one fixed icon from the icon_small bundle.
 */
using Atlas = LanteTra.UI.Atlas;

namespace DB.Cards
{
    public class ChestRandomCard : GUI.SmallCard
    {
        public ChestRandomCard(Progress.Rewards.ChestRandomReward reward) : base(reward)
        {
            SetIcon("icon_small", "chest_random");
        }
    }
}
