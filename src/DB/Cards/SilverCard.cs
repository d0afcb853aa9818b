/*
 * Shows a Money reward as a small card with the silver sprite from the shared atlas, set at once
 * with its own size.
 */
using LanteTra.UI;
using Atlas = LanteTra.UI.Atlas;

namespace DB.Cards
{
    public class SilverCard : GUI.SmallCard
    {
        public SilverCard(Progress.Rewards.Money reward) : base(reward)
        {
            SetIcon(Atlas.Get("shared")["icon.silver.70"], SpriteSetMode.textureAndSize);
        }
    }
}
