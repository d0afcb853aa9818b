/*
 * Shows a large booster slot: a background, a border and blot coloured by tier, an icon loaded
 * from an asset bundle, and an xN count that greys the slot out at zero. The constructor
 * subscribes to booster count changes, so the shown count follows the assigned booster, and Remove
 * unsubscribes. Call SetScale before SetCount and SetBooster, since the count label and the icon
 * read sceleFactor when they are built.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;
using DB.Boosters;
using DB.GUI;
using DB.Events;
using LanteTra.UI;
using LanteTra;
using Font = LanteTra.UI.Font;

namespace DB.GUI
{
    public class BoosterBig:TexturedRect
    {
        private Atlas boostersAtlas;
        private Booster booster;

        private Border border;
        private Element glow;

        private TexturedRect blot;
        private TexturedRect icon;

        /// <summary>
        /// Width of the slot back sprite, used as both width and height when scaling.
        /// </summary>
        private Unit baseSize;
        private AtlasSprite blotSprite;

        private Label countLabel;

        public BoosterBig()
        {
            boostersAtlas = Atlas.Get("boosters");
            AtlasSprite sprite = boostersAtlas["slot.big.back"];
            baseSize = sprite.width;

            SetSprite(sprite,SpriteSetMode.textureAndSize);

            border = new Border(new Unit(0.0157f,SUnit.screenHeight))
                .Style("width:100%;height:100%;pixel-correction:-0.003#sh")
                .SetOuter(true)
                .AppendTo(this) as Border;

            blotSprite = boostersAtlas["blot"];
            blot = new TexturedRect()
                .SetSprite(blotSprite, SpriteSetMode.textureAndSize)
                .Style("center:0px;middle:0px;z-index:2;")
                .AppendTo(this) 
                as TexturedRect;

            icon = new TexturedRect()
                .Style("center:0px;middle:0px;z-index:5;")
                .AppendTo(this) 
                as TexturedRect;

            glow = new Border(new Unit(0.0315f,SUnit.screenHeight))
                .SetSprite(boostersAtlas["slot.glow"],new Unit(24))
                .Style("width:100%;height:100%;pixel-correction:-0.02#sh;z-index:-2;")
                .Hide()
                .SetOuter(true)
                .AppendTo(this) 
                as Border;

            Manager.onBooster_CountChanging += BoosterCountChanged;
        }

        private void BoosterCountChanged(Booster_CountChanging evnt)
        {
            // Compares by reference; with no booster assigned, every event is ignored.
            if (booster != null && booster == evnt.booster)
            {
                SetCount(evnt.count);
            }
        }

        public Booster GetBooster()
        {
            return booster;
        }

        /// <summary>
        /// Example: scale 0.5 makes the slot half the back sprite width on both axes and halves the
        /// blot. A count label that already exists keeps the size it was built with.
        /// </summary>
        public BoosterBig SetScale(float scale)
        {
            Unit _scaledSize = baseSize*scale;
            this.width = _scaledSize;
            this.height = _scaledSize;

            blot.width = blotSprite.width*scale;
            blot.height = blotSprite.height*scale;

            sceleFactor = scale;

            return this;
        }

        public BoosterBig SetCount(int count)
        {
            // Zero removes the label and desaturates the slot. Any other value creates the label
            // once or rewrites its text, so 3 shows x3, and restores colour.
            if (count == 0)
            {
                if (countLabel!=null)
                {
                    countLabel.Remove();
                    countLabel = null;
                }
                Enable(false);
            }else
            {
                if (countLabel == null)
                {
                    countLabel = new Label(new Unit(0.05f*sceleFactor, SUnit.screenHeight), Font.TextAlign.right, Font.TextVAlign.top)
                        .SetText("x" + count)
                        .SDF_Effect_Stroke(Color.black,0.5f,0.4f)
                        .Style("bottom:0sh;z-index:20;")
                        .AppendTo(this) 
                        as Label;
                    // Label size and inset follow sceleFactor as it was at creation.
                    countLabel.width = new Unit(0.09f*sceleFactor,SUnit.screenHeight);
                    countLabel.height = new Unit(0.06f*sceleFactor,SUnit.screenHeight);
                    countLabel.right = new Unit(0.005f*sceleFactor,SUnit.screenHeight);
                }else
                {
                    countLabel.SetText("x" + count);
                }
                Enable(true);
            }

            return this;
        }

        /// <summary>
        /// Starts true, so the first Enable(true) does nothing and the first Enable(false)
        /// desaturates.
        /// </summary>
        private bool enabled = true;
        private  float sceleFactor = 1;

        private void Enable(bool enabled)
        {
            // Skipping unchanged states avoids resetting render corrections on every count update.
            if (this.enabled == enabled)
            {
                return;
            }
            this.enabled = enabled;

            if (!this.enabled)
            {
                blot.Render_Correction(RMode_Correction.saturation).saturation = 0;
                icon.Render_Correction(RMode_Correction.saturation).saturation = 0;
                this.Render_Correction(RMode_Correction.saturation).saturation = 0;
            }else
            {
                // Switching the correction mode to disabled undoes the zero saturation set above.
                blot.Render_Correction(RMode_Correction.disabled);
                icon.Render_Correction(RMode_Correction.disabled);
                this.Render_Correction(RMode_Correction.disabled);
            }
        }

        public BoosterBig SetBooster(Booster booster)
        {
            this.booster = booster;

            // A null booster maps to none, which matches no case, so the border and blot keep
            // their previous look.
            switch (booster != null ? booster.tier : CardsTier.none)
            {
                case CardsTier.normal:
                    border.SetSprite(boostersAtlas["border.blue"], new Unit(12));
                    blot.VertexPaint(Booster.blotColor_normal);
                    break;
                case CardsTier.special:
                    border.SetSprite(boostersAtlas["border.orange"], new Unit(12));
                    blot.VertexPaint(Booster.blotColor_special);
                    break;
                case CardsTier.legendary:
                    border.SetSprite(boostersAtlas["border.purple"], new Unit(12));
                    blot.VertexPaint(Booster.blotColor_legendary);
                    break;

            }
            if (booster != null)
            {
                // The bundle arrives through a callback; the removed check drops it if the slot
                // was removed first.
                BundleManager.GetBundle("icon_big",(bundle) =>
                {
                    if (removed) return;
                    Texture texture = bundle.GetObject<Texture>("booster_" + (int)booster.id);
                    // Texture pixels divided by 760 give screen heights, times the scale: a
                    // 380-pixel texture at scale 1 becomes 0.5 screen heights.
                    icon.width = new Unit(texture.width/760f*sceleFactor, SUnit.screenHeight);
                    icon.height = new Unit(texture.height/760f*sceleFactor, SUnit.screenHeight);
                    icon.SetTexture(texture);
                });
            }
            return this;
        }

        public override void Remove()
        {
            // Unsubscribing stops the manager's event from reaching this element once it is gone.
            Manager.onBooster_CountChanging -= BoosterCountChanged;
            base.Remove();
        }
    }
}
