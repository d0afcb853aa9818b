/*
 * Shows an ExpaReward as a small card with the icon.expa.70 sprite from the shared atlas, drawn at
 * once at the sprite's own size.
 */
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;
using Atlas = LanteTra.UI.Atlas;

namespace DB.Cards
{
    public class ExpaCard : GUI.SmallCard
    {
        public ExpaCard(Progress.ProgressReward reward) : base(reward)
        {
            SetIcon(Atlas.Get("shared")["icon.expa.70"], SpriteSetMode.textureAndSize);
        }
    }
}
