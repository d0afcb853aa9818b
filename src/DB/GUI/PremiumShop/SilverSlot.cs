/*
 * Builds one silver lot card sold for gold: a bordered card with a background, a star, a price
 * holder, a lot icon from the shop bundle and a buy button showing the gold price. The lot index
 * fixes both the gold price and the silver amount. BuyAction checks the player's gold, logs the
 * purchase, adds the silver and removes the gold. SilverBuyButton is the orange shared button with
 * a gold-coloured price label that turns dark grey when disabled.
 */
using System;

using UnityEngine;

using  LanteTra;
// using  LanteTra.Mesh; (no such namespace in this version)
// using  LanteTra.Mesh.Utils; (no such namespace in this version)
using  LanteTra.UI;
using  LanteTra.UI.Expanders;
// using  LanteTra.UI.Events; (no such namespace in this version)
using  LanteTra.Animation;
using  LanteTra.Animation.Components;
using  LanteTra.Tools.Unity;
using  LanteTra.Tools.Math;

using  DB.Progress;
using  DB.GUI.Popup;
using  DB.PremiumShop.Actions;
// using  DB.PremiumShop.Actions.Sales.Silver; (no such namespace in this version)

using Font = LanteTra.UI.Font;

namespace DB.GUI.PremiumShop
{
    public class SilverLot : TexturedRect
    {
        private TexturedRect iconBack;
        private TexturedRect priceHolder;
        private TexturedRect icon;
        private TexturedRect bonus;
        private Label priceLabel;
        private Label titleLabel;
        /// <summary>
        /// The chosen lot sets the price and silver amount and names the icon texture.
        /// </summary>
        SilverLotIndex lot;
        /// <summary>
        /// Gold cost and silver granted, both filled in by the switch in the constructor.
        /// </summary>
        int price;
        int silver;

        #region switch_offer
        public SilverLot(SilverLotIndex lot)
        {
            this.lot = lot;
            var atlas = Atlas.Get("shop");
            
            Style("width:0.2855sh;height:0.4107sh;");

            // create back border
            var borderSprite = atlas["lot.border"];
            new Border(new Unit(4))
                .SetSprite(borderSprite, new Unit(4))
                .Style("width:100%;height:100%;pixel-correction:-2;z-index:50;")
                .SetOuter(true)
                .IgnoreEvents()
                .AppendTo(this)
                ;

            iconBack = new TexturedRect()
                .SetSprite(atlas["lot.back"], SpriteSetMode.textureAndSize)
                .Style("width:100%;height:100%;pixel-correction:0,0,0.083,0#sh;")
                .AppendTo(this)
                as TexturedRect
                    ;

            var star = new TexturedRect()
                .SetSprite(atlas["lot.star"], SpriteSetMode.textureAndSize)
                .Style("center:0px;top:0.045sh;z-index:5;width:0.27sh;height:0.27sh;")
                .AppendTo(this)
                as TexturedRect
                    ;

            priceHolder = new TexturedRect()
                .SetSprite(atlas["lot.price.holder"], SpriteSetMode.textureAndSize)
                .Style("width:100%;bottom:0px;z-index:20;")
                .AppendTo(this)
                as TexturedRect
                    ;

            icon = new TexturedRect()
                .Style("z-index:15;center:0px;top:0.001sh;")
                .AppendTo(this)
                as TexturedRect
                    ;

            // The bundle can arrive after the card is removed, hence the removed check; a missing
            // texture leaves the icon empty.
            BundleManager.GetBundle("shop", delegate(BundleDescriptor bundle) {
                // skip if removed
                if (removed)
                    return;

                var texture = bundle.GetObjectOrNull<Texture>("icon.silver."+(int)this.lot);
                if (texture == null)
                {
                    return;
                }

                // Icon size follows the texture's pixel size at 760 pixels per screen height, so a
                // 380-pixel-wide texture becomes 0.5sh wide.
                icon.width = new Unit(texture.width/760f, SUnit.screenHeight);
                icon.height = new Unit(texture.height/760f, SUnit.screenHeight);
                icon.SetTexture(texture);
            });

            switch (this.lot)
            {
                case SilverLotIndex.silver_50K:
                    price = 250;
                    silver = 50000;
                    break;
                case SilverLotIndex.silver_200K:
                    price = 1000;
                    silver = 250000;
                    break;
                case SilverLotIndex.silver_1M:
                    price = 5000;
                    silver = 1000000;
                    break;
            }

            // The button is created after the switch because it needs the final price.
            SilverBuyButton bes = new SilverBuyButton(price , BuyAction)
                .AppendTo(this) as SilverBuyButton;
        }

        void BuyAction()
        {
            var cost = price;

            if(cost > PlayerState.gold)
            {
                // Opens the shortfall popup and nothing is granted or logged; for example, a cost
                // of 1000 with 400 gold asks for 600 more.
                new NeedMoreGold(cost - PlayerState.gold, true);
                return;
            }

            Metrics.LogEvent(
                "premShop",
                new MetricEventParam("silver", new MetricEventParam(price.ToString()))
                );

            // give silver
            {
            // The grant is tagged with the in_silver_convert currency stream, and then the same
            // cost checked above is taken from gold.
            PlayerState.AddSilver(silver, CurrencyStream.in_silver_convert);
            PlayerState.AddGold(-cost);
            Helpers.PlayClickSound(SoundActionID.money_spend);
            }
        }
        #endregion
    }

    public class SilverBuyButton : ButtonShared
    {
        public SilverBuyButton(int price, System.Action tapAction)
            : base(string.Empty, tapAction, TextureSprite.roundBig_Orange)
        {
            label.SetFontSize(new Unit(0.072f, SUnit.screenHeight)).MakeDynamic().SetEmbedProcess(DescIconDrow).SDF_Effect_Stroke(UnityEngine.Color.black, 0.4f, 0.8f).SDF_SetThreshold(0.06f, 0.5f).SetColorFilling(new UnityEngine.Color(0.961f, 0.925f, 0.463f), new UnityEngine.Color(0.7f, 0.6f, 0.27f), Font.FontColorFilling.verticalGradient).Style("top:0.004sh;height:0.11sh;");
            Style("bottom:0px;width:100%;pixel-correction:0,-0.01,-0.01,-0.01#sh;z-index:25;");
            label.SetText(string.Format(Helpers.numberFormat, "<* e=gold.huge;> {0:N}", price));
        }

        public void DescIconDrow(Font.TextEmbed embed)
        {
            Helpers.DescIconDrow_Base(embed, 2.38f);
        }

        /// <summary>
        /// Disabling also darkens the label to dark grey.
        /// </summary>
        public override ButtonShared Disable(bool desabled)
        {
            base.Disable(desabled);

            if (desabled)
            {
                label.color = new UnityEngine.Color(0.2f, 0.2f, 0.2f);
            }

            return this;
        }
    }
}
