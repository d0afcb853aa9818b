/*
 * Defines two bonus cards that, when awarded, unlock a paint partition or a styling tier and then
 * hand over to BonusCard.GetBonus. Each builds its small card view on top of the base card. Once
 * the "icon_small" bundle reaches the GetBundle callback, it adds an icon and a localized title.
 */
using UnityEngine;

using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;

using DB.Cars;

namespace DB.Cards
{
    public class PaintsLevel : BonusCard
    {
        public readonly int paintLevel;
        /// <summary>
        /// Cast directly from the level number, so level 2 maps to whichever PaintPartition has the
        /// underlying value 2.
        /// </summary>
        public readonly PaintPartition partition;

        public PaintsLevel(int level) : base(CardType.paint)
        {
            this.paintLevel = level;
            this.partition = (PaintPartition)paintLevel;
        }

        public override Element CreateSmallGUI()
        {
            Element card = base.CreateSmallGUI();

            TexturedRect resourceIcon = new TexturedRect();
            // Hidden until the callback below assigns a texture, so the card never shows an empty
            // rect.
            resourceIcon.Style("center:0px;middle:-0.015sh;").AppendTo(card).Hide();

            BundleManager.GetBundle("icon_small", (BundleDescription bundle) => {
                Texture iconTexture = bundle.GetObject<Texture>("paint_0");
                resourceIcon.SetTexture(iconTexture);
                // Icon size is the texture's pixel size divided by 760, in screen-height units: a
                // 152 px wide texture becomes 0.2 sh wide.
                resourceIcon.width = new Unit((float)iconTexture.width / 760f, SUnit.screenHeight);
                resourceIcon.height = new Unit((float)iconTexture.height / 760f, SUnit.screenHeight);
                resourceIcon.Show();

                // The title is appended inside the callback, so it appears only together with the
                // icon; its localization key ends with this card's paint level.
                new Label(new Unit(0.035f,SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetText(Localization.GetString("painting.card.title." + paintLevel))
                    .SDF_Effect_Stroke(new Color(0.2509804f, 0.31764707f, 0.3764706f), 0.5f, 0.25f)
                    .Style("width:100%;bottom:0px;height:0.055sh;color:#7eeae1;")
                    .AppendTo(card);
            });
            
            return card;
        }

        public override void GetBonus(bool raceReward)
        {
            // The partition is unlocked before the base reward handling runs.
            Paint.UnlockPartition(partition);
            base.GetBonus(raceReward);
        }
    }

    public class StylingLevel : BonusCard
    {
        public readonly int stylingLevel;

        public StylingLevel(int level) : base(CardType.styling)
        {
            this.stylingLevel = level;
        }

        public override Element CreateSmallGUI()
        {
            Element card = base.CreateSmallGUI();

            TexturedRect resourceIcon = new TexturedRect();
            resourceIcon.Style("center:0px;middle:-0.015sh;").AppendTo(card).Hide();

            BundleManager.GetBundle("icon_small", (BundleDescription bundle) => {
                Texture iconTexture = bundle.GetObject<Texture>("styling_0");
                resourceIcon.SetTexture(iconTexture);
                resourceIcon.width = new Unit((float)iconTexture.width / 760f, SUnit.screenHeight);
                resourceIcon.height = new Unit((float)iconTexture.height / 760f, SUnit.screenHeight);
                resourceIcon.Show();

                // The title key here does not include stylingLevel, so every styling card shows
                // the same title text.
                new Label(new Unit(0.035f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetText(Localization.GetString("styling.card.title.0"))
                    .SDF_Effect_Stroke(new Color(0.2509804f, 0.31764707f, 0.3764706f), 0.5f, 0.25f)
                    .Style("width:100%;bottom:0px;height:0.055sh;color:#7eeae1;")
                    .AppendTo(card);
            });

            return card;
        }

        public override void GetBonus(bool raceReward)
        {
            // The tier is unlocked first, then BonusCard.GetBonus receives the raceReward flag
            // unchanged.
            Styling.UnlockTier(stylingLevel);

            base.GetBonus(raceReward);
        }
    }
}
