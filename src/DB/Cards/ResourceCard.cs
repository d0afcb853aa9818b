/*
 * Shows a Resources reward with an icon picked by its numeric resource value.
 */
using DB.Progress;
using DB.Progress.Rewards;
using Atlas = LanteTra.UI.Atlas;

namespace DB.Cards
{
    public class ResourceCard : GUI.SmallCard
    {
        public ResourceCard(Resources reward) : base(reward)
        {
            SetIcon("icon_small", "res_" + (int)reward.resource);
        }

        /// <summary>
        /// Stores the reward only: no face, icon or count label is added.
        /// </summary>
        public ResourceCard(ProgressReward reward) : base(reward)
        {
        }
    }
}
