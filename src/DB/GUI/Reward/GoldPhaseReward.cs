/*
 * Shows a gold reward slot whose icon comes straight from the shared atlas, so it shows at once,
 * unlike bundle-loaded icons.
 */
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Reward
{
    public class GoldPhaseReward : _PhaseReward
    {

        public GoldPhaseReward(Activty.Events.EventPhaseState phaseData) : base(phaseData)
        {
            icon.SetSprite(Atlas.Get("shared")["icon.gold.70"], SpriteSetMode.textureAndSize).Show();
            descLabel.SetText("x" + phaseData.reward.count, rebuilInmediatly: false);
        }
    }
}
