/*
 * Shows a fuel reward slot: an "x" count label and the fuel icon from the icon_small bundle.
 */
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Reward
{
    public class FuelPhaseReward : _PhaseReward
    {

        public FuelPhaseReward(Activty.Events.EventPhaseState phaseData) : base(phaseData)
        {
            descLabel.SetText("x" + phaseData.reward.count, rebuilInmediatly: false);
            SetIcon("icon_small", "fuel");
        }
    }
}
