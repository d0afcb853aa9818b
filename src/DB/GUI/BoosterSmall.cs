/*
 * Shows one booster as a small selectable tile. The tile has a background sprite, a tier-coloured
 * border, a tinted blot and an icon loaded asynchronously from the "icon_small" bundle; when the
 * booster is null it is a greyed "none" tile instead. Callers chain CheckAvailableCondition and
 * SetCount after construction to grey out unusable boosters and add a count label. A tap calls
 * Select, which marks the tile selected and reports it through onSelect. For a real booster it
 * also starts a quarter-second animation in Update that scales the tile up to 1.09 and fades in a
 * glow border. Deselect plays the same animation in reverse and does not call back.
 */
using System;
using UnityEngine;
using DB.Boosters;
using DB.Cars;
using DB.Activty;
using LanteTra;
using LanteTra.UI;
using Event = LanteTra.UI.Event;
using Font = LanteTra.UI.Font;

namespace DB.GUI
{
    public class BoosterSmall : TexturedRect
    {
        /// <summary>
        /// Current animation. Its default is idle, the enum's first value, so Update does nothing
        /// until Select or Deselect starts one.
        /// </summary>
        Routine routine;
        /// <summary>
        /// Runs from 0 to 1 during each animation, advancing 4 per second, so every animation lasts
        /// 0.25 s.
        /// </summary>
        float routineProgress;

        Atlas boostersAtlas;

        public readonly Booster booster;
        Border border;
        Element glow;

        /// <summary>
        /// Set by the first Select of a real booster, so PrepareToPerspective runs only once per
        /// tile.
        /// </summary>
        bool matrixInited;
        Action<BoosterSmall> onSelect;
        /// <summary>
        /// Set only by CheckAvailableCondition, which must run before anything reads it.
        /// </summary>
        public BoosterAvailable boosterAvailable;

        Label countLabel;

        public BoosterSmall(Booster booster, Action<BoosterSmall> onSelect) : base()
        {
            boostersAtlas = Atlas.Get("boosters");

            SetSprite(boostersAtlas["slot.small.back"], SpriteSetMode.textureAndSize);

            this.booster = booster;
            this.onSelect = onSelect;

            border = (new Border(new ScreenHeight(0.0157f))
                .Style("width:100%;height:100%;pixel-correction:-0.003#sh")
                .SetOuter()
                .AppendTo(this) as Border);

            AtlasSprite blotSprite = boostersAtlas["blot.small"];

            TexturedRect blot = (new TexturedRect().SetSprite(blotSprite, SpriteSetMode.textureAndSize) as TexturedRect)
                .Style("center:0px;middle:0px;z-index:2;")
                .AppendTo(this) as TexturedRect;

            TexturedRect boosterIcon = new TexturedRect()
                .Style("center:0px;middle:0px;z-index:4;")
                .AppendTo(this) as TexturedRect;            

            // The glow sits behind the tile (negative z-index) and starts hidden; Select shows it
            // at zero alpha and Update fades it in.
            glow = (new Border(new ScreenHeight(0.0315f))
                .SetSprite(boostersAtlas["slot.glow"], new Unit(24f))
                .Style("width:100%;height:100%;pixel-correction:-0.02#sh;z-index:-2;")
                .Hide()
                .SetOuter()
                .AppendTo(this) as Border);

            // A null booster is treated as the none tier, so the "no booster" tile gets a grey,
            // desaturated look instead of a tier colour.
            switch (booster != null ? booster.tier : CardsTier.none)
            {
                case CardsTier.none:
                    {
                        border
                            .SetSprite(boostersAtlas["border.normal"], new Unit(12f))
                            .Render_Correction(RMode_Correction.saturation);
                        border.saturation = 0;

                        // The whole tile keeps 0.2 saturation, while the border alone is fully
                        // grey.
                        Render_Correction(RMode_Correction.saturation).saturation = 0.2f;
                        blot.SetSprite(boostersAtlas["none"], SpriteSetMode.textureAndSize);
                    }
                    break;
                case CardsTier.normal:
                    border.SetSprite(boostersAtlas["border.blue"], new Unit(12f));
                    blot.VertexPaint(Booster.blotColor_normal);
                    break;
                case CardsTier.special:
                    border.SetSprite(boostersAtlas["border.orange"], new Unit(12f));
                    blot.VertexPaint(Booster.blotColor_special);
                    break;
                case CardsTier.legendary:
                    border.SetSprite(boostersAtlas["border.purple"], new Unit(12f));
                    blot.VertexPaint(Booster.blotColor_legendary);
                    break;
            }

            if(booster != null)
            {
                BundleManager.GetBundle("icon_small", (bundle) =>
                {
                    // The bundle callback may run after the tile was removed; returning here keeps
                    // a removed element from being resized or textured.
                    if (removed) return;

                    Texture txt = bundle.GetObject<Texture>("booster_" + (int)booster.id);

                    // Icon size is the texture's pixel size divided by 760, in screen heights: a
                    // 190 × 152 texture becomes 0.25 × 0.2 sh.
                    boosterIcon.width = new Unit((float)txt.width / 760f, SUnit.screenHeight);
                    boosterIcon.height = new Unit((float)txt.height / 760f, SUnit.screenHeight);

                    boosterIcon.SetTexture(txt);
                });
            }

            // Without a callback the tile ignores taps, though Select can still be called
            // directly.
            if (this.onSelect != null)
            {
                onTap += OnTap;
            }
        }

        public BoosterSmall CheckAvailableCondition(Car car, Activity activity)
        {
            // The empty tile is always available and has no reason text.
            if(booster == null)
            {
                boosterAvailable = new BoosterAvailable(true, null);
                return this;
            }

            boosterAvailable = booster.IsAvailable(car, activity);

            if (!boosterAvailable.available)
            {
                // Each child gets zero saturation and a 0.7 grey tint, then the tile itself is
                // desaturated, marking a booster that cannot be used with this car and activity.
                EachChildren((e) =>
                {
                    e.Render_Correction(RMode_Correction.saturation).saturation = 0;
                    e.color = new Color(0.7f, 0.7f, 0.7f, 1);
                });

                Render_Correction(RMode_Correction.saturation).saturation = 0;
            }

            return this;
        }

        public BoosterSmall SetCount(int count)
        {
            // The label is created on the first call of either overload and reused afterwards, so
            // later calls only change its text and colour.
            if(countLabel == null)
            {
                countLabel = (new Label(new ScreenHeight(0.05f), Font.TextAlign.right, Font.TextVAlign.top)
                    .SDF_Effect_Stroke(Color.black, 0.5f, 0.4f)
                    .Style("width:0.09sh;height:0.062sh;right:0.004sh;bottom:0sh;z-index:20;")
                    .AppendTo(this) as Label);
            }

            countLabel.SetText("x" + count);

            return this;
        }

        public BoosterSmall SetCount(int need, int count)
        {
            if (countLabel == null)
            {
                countLabel = (new Label(new ScreenHeight(0.05f), Font.TextAlign.right, Font.TextVAlign.top)
                    .SDF_Effect_Stroke(Color.black, 0.5f, 0.4f)
                    .Style("width:0.09sh;height:0.062sh;right:0.004sh;bottom:0sh;z-index:20;")
                    .AppendTo(this) as Label);
            }

            countLabel.SetText(string.Format("{0}/{1}", count, need));
            
            // Green when enough are owned, red otherwise: need 5 and count 3 give "3/5" in red.
            if(need <= count)
            {
                countLabel.color = new Color(0.7f, 1, 0.7f);
            }
            else
            {
                countLabel.color = new Color(1, 0.6f, 0.6f);
            }

            return this;
        }

        void OnTap(Element sender, Event evnt)
        {
            // Taps on an already selected tile are ignored, so the click sound and callback fire
            // only on a change.
            if (selected)
                return;

            Helpers.PlayClickSound(SoundActionID.tap_common);

            Select();
        }

        bool selected;

        public void Select()
        {
            if (selected)
                return;

            // Set before the callback, so a Select made from inside onSelect returns early.
            selected = true;

            // The callback runs even for the empty tile; only the animation below needs a real
            // booster.
            if (onSelect != null)
                onSelect(this);

            if (booster == null)
                return;

            if (!matrixInited)
            {                
                PrepareToPerspective();
                matrixInited = true;
            }

            routine = Routine.selecting;

            routineProgress = 0;

            // Raises the tile above its neighbours while it is enlarged; Deselect drops it back to
            // 1.
            zIndex = 10;
            glow.Show().color = new Color(1, 1, 1, 0);
        }

        public void Deselect()
        {
            if (!selected)
                return;

            selected = false;

            if (booster == null)
                return;

            // Progress restarts at 0, so shrinking always begins from the full 1.09 scale.
            routine = Routine.deselecting;
            routineProgress = 0;
            zIndex = 1;
        }

        enum Routine
        {
            idle,
            selecting,
            deselecting
        }

        public override void Update()
        {
            base.Update();

            if (routine == Routine.idle)
                return;

            // Scaling is centred on the middle of the tile.
            Vector2 anchor = v2Position + v2Size * 0.5f;

            switch (routine)
            {
                case Routine.selecting:
                    {
                        routineProgress += Time.deltaTime * 4f;

                        // Progress is clamped and the routine ends, but this frame still applies
                        // the final scale and glow.
                        if(routineProgress >= 1)
                        {
                            routineProgress = 1;
                            routine = Routine.idle;
                        }

                        // Scale grows linearly from 1 to 1.09; at progress 0.5 it is 1.045.
                        SetPerspectiveRotation(new PerspectiveParams(anchor, Vector2.zero, 1, 1f + (routineProgress) * 0.09f));
                        glow.color = new Color(1, 1, 1, routineProgress);
                    }
                    break;
                case Routine.deselecting:
                    {
                        routineProgress += Time.deltaTime * 4f;

                        if (routineProgress >= 1)
                        {
                            routineProgress = 1;
                            routine = Routine.idle;
                            // The glow is hidden only once it has fully faded.
                            glow.Hide();
                        }

                        SetPerspectiveRotation(new PerspectiveParams(anchor, Vector2.zero, 1, 1.09f - (routineProgress) * 0.09f));
                        glow.color = new Color(1, 1, 1, 1 - routineProgress);
                    }
                    break;
            }
        }
    }
}
