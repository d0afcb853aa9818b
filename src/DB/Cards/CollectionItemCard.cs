/*
 * Shows a collection item reward as a small card, with the icon picked by the item's numeric
 * value, e.g. 3 gives collection_3.
 */
using Atlas = LanteTra.UI.Atlas;

namespace DB.Cards
{
    public class CollectionItemCard : GUI.SmallCard
    {
        public CollectionItemCard(Progress.Rewards.CollectionItemCardReward reward) : base(reward)
        {
            SetIcon("icon_small", "collection_" + (int)reward.item);
        }
    }
}
