/*
 * Shows a chest reward slot with an "x" count and a chest icon from the icon_small bundle, chosen
 * by chest type; any other type leaves the icon hidden.
 */
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Reward
{
    public class ChestPhaseReward : _PhaseReward
    {

        public ChestPhaseReward(Activty.Events.EventPhaseState phaseData) : base(phaseData)
        {
            descLabel.SetText("x" + phaseData.reward.count, rebuilInmediatly: false);
            switch (((Progress.Rewards.Chest)phaseData.reward).typeChest)
            {
                case Chest.ChestType.small: SetIcon("icon_small", "chest_small"); break;
                case Chest.ChestType.medium: SetIcon("icon_small", "chest_medium"); break;
                case Chest.ChestType.huge: SetIcon("icon_small", "chest_big"); break;
            }
        }
    }
}
