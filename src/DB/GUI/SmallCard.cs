/*
 * Base for small reward cards: most subclass constructors call one SetIcon overload, which sets
 * the card face, binds the reward's hint text and adds a centred icon and a count label. The
 * string overload loads the icon from an asset bundle in a callback and adds the label only once
 * it arrives, while the sprite overload builds everything at once. CreateElement maps a reward to
 * the matching subclass by its runtime type.
 */
using LanteTra;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;
using Atlas = LanteTra.UI.Atlas;
using Font = LanteTra.UI.Font;

namespace DB.GUI
{
    public class SmallCard : TexturedRect
    {
        /// <summary>
        /// Reward this card shows; both SetIcon overloads read its hintText and count.
        /// </summary>
        public Progress.ProgressReward reward;
        /// <summary>
        /// When true, the bundle-loaded label shows customText instead of the count; only the
        /// string SetIcon overload reads it.
        /// </summary>
        protected bool customLabelText = false;
        string customText;
        public SmallCard(Progress.ProgressReward reward)
        {
            this.reward = reward;
        }

        public void SetIcon(string assetName, string textureName)
        {
            // The card itself is hidden here; nothing in this class shows it again.
            SetSprite(Atlas.Get("cityMap")["card.small.face"]).Hide();
            Hints.Text.Bind(this, reward.hintText);
            var resourceIcon = new TexturedRect().Style("center:0px;middle:-0.015sh;").AppendTo(this).Hide() as TexturedRect;
            BundleManager.GetBundle(assetName, (bundle) =>
            {
                // The bundle can arrive after the card is removed; returning early keeps children
                // off a removed card.
                if (removed)
                    return;

                var cardTexture = bundle.GetObject<Texture>(textureName);
                resourceIcon.SetTexture(cardTexture);
                // Icon size scales with screen height: a 152-pixel-wide texture becomes 152/760 =
                // 0.2 screen heights.
                resourceIcon.width = new Unit(cardTexture.width / 760f, SUnit.screenHeight);
                resourceIcon.height = new Unit(cardTexture.height / 760f, SUnit.screenHeight);

                // The label is added only after the texture arrives, so a card whose bundle never
                // loads shows no count.
                if (!customLabelText)
                    SetLabelText("x" + reward.count);
                else
                    SetLabelText(customText);
            });
        }

        /// <summary>
        /// Call before SetIcon(string, string) so its callback sees the text; the sprite overload
        /// ignores it.
        /// </summary>
        protected void SetCustomLabelText(string text)
        {
            customLabelText = true;
            customText = text;
        }

        void SetLabelText(string text)
        {
            var label = new Label(new Unit(0.035f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top);
            label.SetText(text).SDF_Effect_Stroke(new Color(64.0f / 255, 81.0f / 255, 96.0f / 255), 0.5f, 0.25f)
                .Style("width:100%;bottom:0px;height:0.055sh;color:#7eeae1;")
                .AppendTo(this);
        }

        /// <summary>
        /// Unlike the string overload, nothing waits for a bundle: icon and label are added at once
        /// and the label always shows the count, ignoring customLabelText.
        /// </summary>
        protected void SetIcon(AtlasSprite sprite, SpriteSetMode spriteMode = SpriteSetMode.textureAndSize)
        {
            SetSprite(Atlas.Get("cityMap")["card.small.face"]).Hide();
            Hints.Text.Bind(this, reward.hintText);
            var resourceIcon = new TexturedRect().Style("center:0px;middle:-0.015sh;").AppendTo(this).Hide() as TexturedRect;
            resourceIcon.SetSprite(sprite, spriteMode);

            var label = new Label(new Unit(0.035f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top);
            label.SetText("x" + reward.count).SDF_Effect_Stroke(new Color(64.0f / 255, 81.0f / 255, 96.0f / 255), 0.5f, 0.25f)
                .Style("width:100%;bottom:0px;height:0.055sh;color:#7eeae1;")
                 .AppendTo(this);
        }


        /// <summary>
        /// Picks the card class by testing the reward's runtime type in order; the first match
        /// wins, so a subclass of an earlier-listed type is caught by that earlier check.
        /// </summary>
        public static SmallCard CreateElement(Progress.ProgressReward reward)
        {
            var money = reward as Progress.Rewards.Money;
            if (money != null)
                return new Cards.SilverCard(money);

            var gold = reward as Progress.Rewards.Gold;
            if (gold != null)
                return new Cards.GoldCard(gold);

            var fuel = reward as Progress.Rewards.Fuel;
            if (fuel != null)
                return new Cards.FuelCard(fuel);

            var expaReward = reward as Progress.Rewards.ExpaReward;
            if (expaReward != null)
                return new Cards.ExpaCard(expaReward);


            // Uses the Resources constructor, so a card made here gets its icon and label.
            var resources = reward as Progress.Rewards.Resources;
            if (resources != null)
                return new Cards.ResourceCard(resources);

            var boosters = reward as Progress.Rewards.Boosters;
            if (boosters != null)
                return new Cards.BoosterCard(boosters);

            var chestRandom = reward as Progress.Rewards.ChestRandomReward;
            if (chestRandom != null)
                return new Cards.ChestRandomCard(chestRandom);

            var collection = reward as Progress.Rewards.CollectionItemCardReward;
            if (collection != null)
                return new Cards.CollectionItemCard(collection);

            var skillPoints = reward as Progress.Rewards.SkillPoints;
            if (skillPoints != null)
                return new Cards.SkillPoint(skillPoints);

            var chips = reward as Progress.Rewards.ChipsReward;
            if (chips != null)
                return new Cards.Chips(chips);

            var specialOffer = reward as Progress.Rewards.SpecialOfferReward;
            if (specialOffer != null)
                return new Cards.SpecialOffer(specialOffer);

            // Any other reward type, including null, yields a silver card for a new Money(2500)
            // instead of the given reward.
            return new Cards.SilverCard(new Progress.Rewards.Money(2500));
        }
    }
}
