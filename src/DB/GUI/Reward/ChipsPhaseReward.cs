/*
 * Shows a chips reward slot: an "x" count label and the fishka icon from the icon_small bundle.
 */
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Reward
{
    public class ChipsPhaseReward : _PhaseReward
    {

        public ChipsPhaseReward(Activty.Events.EventPhaseState phaseData) : base(phaseData)
        {
            descLabel.SetText("x" + phaseData.reward.count, rebuilInmediatly: false);
            SetIcon("icon_small", "fishka");
        }
    }
}
