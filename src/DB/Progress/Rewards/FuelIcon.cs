/*
 * Reward cell for fuel: it uses the large fuel sprite from the shared atlas, enlarged by
 * scaleKoef, with an "x"+count caption.
 */
using System;
using System.Text;
using UnityEngine;
using LanteTra;
using LanteTra.Tools;
using LanteTra.UI;

namespace DB.Progress.Rewards
{
    public class FuelIcon : AbstractQuestRewardIcon
    {
        public const float scaleKoef = 1.15f;

        public FuelIcon(ProgressReward reward):base(reward)
        {
            var atlas = Atlas.Get("shared");
            var newIcon = atlas["icon.fuel.large"];
            // Both sides are scaled by 1.15, so a 70-unit side becomes 80.5; SetIcon's default
            // mode then sizes the icon from these values.
            newIcon.width *= scaleKoef;
            newIcon.height *= scaleKoef;
            this.SetIcon(newIcon);
            this.SetText("x" + ((Fuel)reward).count);
        }

        public override string hintText
        { get { return Localization.GetString("card.type.fuel"); } }
    }
}
