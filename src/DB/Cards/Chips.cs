/*
 * Shows a chips reward as a small card with one fixed icon texture.
 */
using Atlas = LanteTra.UI.Atlas;

namespace DB.Cards
{
    public class Chips : GUI.SmallCard
    {
        public Chips(Progress.Rewards.ChipsReward reward) : base(reward)
        {
            SetIcon("icon_small", "fishka");
        }
    }
}
