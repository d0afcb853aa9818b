/*
 * A base tile for a premium-shop offer, sized from its TileSize and backed by a texture from the
 * localized offers bundle. It can carry a sale badge and, for temporary actions, a countdown. The
 * constructor sets the size and placeholder colour, then SetAction starts the background load,
 * builds the timer and subscribes to shop-action removal. Update redraws the countdown whenever
 * the remaining seconds change. Remove detaches the subscription and unloads the bundle, and
 * OfferRemoved triggers it when this tile's own action is removed.
 */
using System;
using System.Collections.Generic;
using DB.PremiumShop.Actions;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;
using Font = LanteTra.UI.Font;

namespace DB.GUI.PremiumShop.Offers
{
    public abstract class OfferTile : TexturedRect
    {
        public readonly TileSize tileSize;
        public readonly Sale sale;

        private Atlas shopAtlas;

        private ShopAction action;

        private TexturedRect saleIcon;

        private Label timerLabel;
        private int expireTime;

        private Element timerIcon;
        private AtlasSprite timerSprite;

        public OfferTile(TileSize size, ShopAction action, Sale sale)
        {
            shopAtlas = Atlas.Get("shop");
            tileSize = size;
            this.sale = sale;

            // Width and height are chosen independently, so huge comes out 0.882 by 0.842 and half
            // comes out 0.430 by 0.4118 screen heights.
            switch (size)
            {
                case TileSize.full:
                case TileSize.huge:
                    width = 0.882.SH();
                    break;
                case TileSize.half:
                case TileSize.tall:
                    width = 0.430.SH();
                    break;
            }
            switch (size)
            {
                case TileSize.full:
                case TileSize.half:
                    height = 0.4118f.SH();
                    break;
                case TileSize.huge:
                case TileSize.tall:
                    height = 0.842f.SH();
                    break;
            }

            // Dark grey is a placeholder until the background arrives; the load callback then sets
            // the colour to white.
            Style("color:#333;");

            SetAction(action);

            if (sale != Sale.fullPrice)
            {
                CreateSaleBanner();
            }

            // The border is appended last with a high z-index and ignores events, so it draws over
            // the content without blocking taps.
            new Border(4).SetSprite(shopAtlas["offers.item.border"], 4).Style("width:100%;height:100%;z-index:50;").IgnoreEvents(true).AppendTo(this);
        }

        private void SetAction(ShopAction action)
        {
            this.action = action;
            string textureName = action.tileBackAsset;
            // The path includes Localization.prefix, so each language loads its own backgrounds
            // under the same bundle name.
            string baseUrl = "ab:textures/gui/actions/" + Localization.prefix + "_offers";

            BundleManager.LoadBundle(baseUrl, "offers_textures", b =>
            {
                // A load finishing after removal is ignored. A missing texture throws an exception
                // naming the prefix and the asset.
                if (removed) return;
                UnityEngine.Texture t = b.GetObjectOrNull<UnityEngine.Texture>(textureName);
                if(t != null) SetTexture(t).Show().color = Color.white;
                else throw new Exception("Action backgorund texture not found:" + Localization.prefix + "." + textureName);
            });
            expireTime = this.action.expireTime;
            CreateExpireTimer();

            // Remove undoes this subscription; otherwise the event would keep a reference to
            // removed tiles.
            DB.Events.Manager.onShopActionRemoved += OfferRemoved;
        }

        private void CreateSaleBanner()
        {
            AtlasSprite icon;

            switch (sale)
            {
                case Sale.sale_50:
                    icon = shopAtlas["sale.50"];
                    break;
                case Sale.sale_55:
                    icon = shopAtlas["sale.55"];
                    break;
                case Sale.sale_65:
                    icon = shopAtlas["sale.65"];
                    break;
                case Sale.sale_70:
                    icon = shopAtlas["sale.70"];
                    break;
                default:
                    // An unrecognised sale only logs a warning, and the tile gets no badge.
                    UnityEngine.Debug.LogWarning("Нет такого " + sale);
                    return;
            }
            saleIcon = (object)new TexturedRect().SetSprite(icon, SpriteSetMode.textureAndSize).Style("right:0.01sh;bottom:0.13sh;").AppendTo(this) as TexturedRect;;
        }

        private void OfferRemoved(DB.Events.Shop_Action_Removed evnt)
        {
            if (evnt.action == action)
            {
                Remove();
            }
        }

        private int lastCD = -1;

        private void CreateExpireTimer()
        {
            // Non-temporal actions get no timer, and timerLabel stays null.
            if (!action.temporal) return;

            var timerBack = (new TexturedRect().Style("z-index:5;").AppendTo(this) as TexturedRect);
            timerLabel = (new Label(0.055f.SH(), Font.TextAlign.left, Font.TextVAlign.top).SetText(string.Empty) as Label).SetEmbedProcess(DrawTimerIcon)
                        .SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f),  Font.FontColorFilling.verticalGradient)
                        .SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1f, 0.31f), 0.1f, 0.33f, Vector2.zero)
                        .Style("width:100%;height:0.06sh;").AppendTo(timerBack) as Label;

            // Wide tiles get a bottom-right gradient strip with the timer at its right. Half tiles
            // get a full-width top strip with centred text. Tall tiles keep an unsized backing.
            switch(tileSize)
            {
                case TileSize.full:
                case TileSize.huge:
                    timerBack.VertexPaint(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 0.9f), new Color(0f, 0f, 0f, 1f), new Color(0f, 0f, 0f, 0f))
                             .Style("height:0.155sh;width:0.768sh;bottom:0.0px;right:0px;");

                    timerLabel.SetAlign(Font.TextAlign.left).Style("width:0.23sh;right:0.03sh;top:0.00sh;");
                    break;
                case TileSize.half:
                    timerBack.VertexPaint(new Color(0f, 0f, 0f, 0.9f), new Color(0f, 0f, 0f, 0.8f), new Color(0f, 0f, 0f, 0.4f), new Color(0f, 0f, 0f, 0.65f))
                             .Style("height:0.065sh;width:100%;");
                    timerLabel.SetAlign(Font.TextAlign.center).Style("top:0.001sh;left:-0.01sh;");
                    break;
            }
        }
        public override void Update()
        {
            base.Update();
            // The values are seconds. With 3725 left, h = 1, the rest is 125, m = 2 and s = 5,
            // shown as 01:02:05. Text is set only when the value changes, and at zero or below the
            // last text stays.
            int timeLeft = expireTime - LanteTra.Application.localTime;
            if(timeLeft != lastCD)
            {
                if(timeLeft <= 0)
                {
                    lastCD = timeLeft;
                }
                else
                {
                    lastCD = timeLeft;
                    int h = timeLeft / 3600;
                    int tmpRest = timeLeft % 3600;
                    int m = tmpRest / 60;
                    int s = tmpRest % 60;
                    // The leading embed markup reserves a slot that DrawTimerIcon fills with the
                    // timer sprite.
                    timerLabel.SetText(string.Format("<* e:clock;></> {0:D2}:{1:D2}:{2:D2}", h, m, s));
                }
            }
        }

        public override void Remove()
        {
            base.Remove();
            DB.Events.Manager.onShopActionRemoved -= OfferRemoved;
            BundleManager.UnloadBundle("offers_textures");
        }

        private void DrawTimerIcon(TextEmbed embed)
        {
            var label = Label.currentRebuilding;
            // The icon is created once, on the first rebuild, as a child of the label being
            // rebuilt; later rebuilds only reposition it.
            if(timerIcon == null)
            {
                timerSprite = shopAtlas["offers.timer.icon"];
                timerIcon = new TexturedRect().SetSprite(timerSprite, SpriteSetMode.textureAndSize).AppendTo(label);
            }
            // Placement waits for final processing, when the embed's pixel position is known. The
            // top is shifted by 0.065 minus the sprite height, both screen-height fractions,
            // converted to pixels.
            embed.finalProcessing = e => {
                timerIcon.top = new Unit(e.position.y + (0.065f - timerSprite.height.value) * LanteTra.UI.GUI.screenHeight, SUnit.pixel);
                timerIcon.left = new Unit(e.position.x, SUnit.pixel);
            };
            // Reserving the sprite's width keeps the time digits from overlapping the icon.
            embed.width = timerSprite.width;
        }
    }
}
