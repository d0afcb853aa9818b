/*
 * Shows a money reward slot with the icon.silver.70 sprite from the shared atlas, shown at once,
 * plus an "x" count; CreateElement also falls back to this type.
 */
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Reward
{
    public class MoneyPhaseReward : _PhaseReward
    {

        public MoneyPhaseReward(Activty.Events.EventPhaseState phaseData) : base(phaseData)
        {
            icon.SetSprite(Atlas.Get("shared")["icon.silver.70"], SpriteSetMode.textureAndSize).Style("center:0px;middle:-.02sh;").Show();
            descLabel.SetText("x" + phaseData.reward.count, rebuilInmediatly: false);
        }
    }
}
