/*
 * Shows a collection item reward slot; the icon name joins collection_ with the item's integer
 * value, so item 3 loads collection_3.
 */
namespace DB.GUI.Reward
{
    public class CollectionItemPhaseReward : _PhaseReward
    {

        public CollectionItemPhaseReward(Activty.Events.EventPhaseState phaseData) : base(phaseData)
        {
            descLabel.SetText("x" + phaseData.reward.count, rebuilInmediatly: false);
            SetIcon("icon_small", "collection_" + (int)((Progress.Rewards.CollectionItemCardReward)phaseData.reward).item);
        }
    }
}
