/*
 * Shows a special offer as a small card with an icon chosen by action ID and a percentage label
 * instead of a count.
 */
using Atlas = LanteTra.UI.Atlas;
using TexturedRect = LanteTra.UI.TexturedRect;
using SpriteSetMode = LanteTra.UI.SpriteSetMode;
using AtlasSprite = LanteTra.UI.AtlasSprite;
using Unit = LanteTra.UI.Unit;
using SUnit = LanteTra.UI.SUnit;
using Label = LanteTra.UI.Label;
using Font = LanteTra.UI.Font;

namespace DB.Cards
{
    public class SpecialOffer : GUI.SmallCard
    {
        public SpecialOffer(Progress.Rewards.SpecialOfferReward reward) : base(reward)
        {
            // Set before SetIcon so its bundle callback uses this text; a saleAmount of -30 shows
            // as 30%.
            SetCustomLabelText((-reward.saleAmount) + "%");
            SetIcon("icon_small", "offer_" + (int)reward.actionId);
        }
    }
}
