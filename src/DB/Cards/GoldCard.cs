/*
 * Shows a gold reward as a small card with a shared atlas sprite, set at once with its own size.
 */
using LanteTra.UI;
using Atlas = LanteTra.UI.Atlas;

namespace DB.Cards
{
    public class GoldCard : GUI.SmallCard
    {
        public GoldCard(Progress.Rewards.Gold reward) : base(reward)
        {
            SetIcon(Atlas.Get("shared")["icon.gold.70"], SpriteSetMode.textureAndSize);
        }
    }
}
