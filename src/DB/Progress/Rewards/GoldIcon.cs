/*
 * Reward cell for gold: the shared atlas's gold sprite, enlarged by scaleKoef, with an "x"+count
 * caption.
 */
using System;
using System.Text;
using UnityEngine;
using LanteTra;
using LanteTra.Tools;
using LanteTra.UI;

namespace DB.Progress.Rewards
{
    public class GoldIcon : AbstractQuestRewardIcon
    {
        const float scaleKoef = 1.15f;

        public GoldIcon(Gold reward):base(reward)
        {
            var atlas = Atlas.Get("shared");
            var newIcon = atlas["icon.gold.70"];
            // Both dimensions grow by 15%, so 70 becomes 80.5; the default textureAndSize mode in
            // SetIcon applies this size.
            newIcon.width *= scaleKoef;
            newIcon.height *= scaleKoef;
            this.SetIcon(newIcon);

            this.SetText("x" + reward.count);
        }

        public override string hintText
        { get { return Localization.GetString("card.type.gold"); } }
    }
}
