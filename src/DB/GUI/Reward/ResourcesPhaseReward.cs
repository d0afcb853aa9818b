/*
 * Shows a resource reward slot; the icon name joins res_ with the resource's integer value, so
 * resource 2 loads res_2 from the icon_small bundle.
 */
using DB.Progress.Rewards;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Reward
{
    public class ResourcesPhaseReward : _PhaseReward
    {

        public ResourcesPhaseReward(Activty.Events.EventPhaseState phaseData) : base(phaseData)
        {
            descLabel.SetText("x" + phaseData.reward.count, rebuilInmediatly: false);
            SetIcon("icon_small", "res_" + (int)((Progress.Rewards.Resources)phaseData.reward).resource);
        }
    }
}
