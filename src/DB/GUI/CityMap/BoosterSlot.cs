/*
 * Shows a slot, 1.4 times the small tile size, that holds one chosen booster for a target, car and
 * activity. While empty it shows an add icon; once filled it shows a tier-coloured border, a
 * tinted blot and a bundle-loaded icon. A tap opens a BoosterSelectWindow seeded with the current
 * booster and raises onBoosterWindowTogled(true). The window's callback raises it again with false
 * and, if the booster changed, stores it and redraws through SetBooster, which raises
 * onBoosterChanged. FadeInSlot and FadeOutSlot start a quarter-second alpha fade that Update
 * applies to the slot and its parts.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Boosters;
using DB.Cars;
using DB.Activty;
using Event = LanteTra.UI.Event;

namespace DB.GUI.CityMap
{
    public class BoosterSlot : TexturedRect
    {
        Atlas boostersAtlas;

        /// <summary>
        /// Mirrors _currentBooster; set each time SetBooster redraws.
        /// </summary>
        Booster booster;
        Border border;
        Element glow;
        TexturedRect blot;
        TexturedRect icon;
        TexturedRect addIcon;

        Booster _currentBooster;
        const float slotScale = 1.4f;

        BoosterTarget target;
        Car car;
        Activity activity;

        public Booster currentBooster
        {
            get { return _currentBooster; }
        }

        /// <summary>
        /// Empties the slot and raises onBoosterChanged with null, even if the slot was already
        /// empty.
        /// </summary>
        public void ClrearSlot()
        {
            _currentBooster = null;
            SetBooster(_currentBooster);
        }        

        public BoosterSlot(BoosterTarget target, Car car, Activity activity) : base()
        {
            this.car = car;
            this.activity = activity;

            boostersAtlas = Atlas.Get("boosters");

            AtlasSprite sprite = boostersAtlas["slot.small.back"];

            SetSprite(sprite, SpriteSetMode.textureOnly);

            // Size comes from the sprite scaled by slotScale, because the sprite is set without
            // its size.
            width = sprite.width * slotScale;
            height = sprite.height * slotScale;

            border = (new Border(new ScreenHeight(0.0157f))
                .Style("width:100%;height:100%;pixel-correction:-0.003#sh")
                .SetOuter()
                .AppendTo(this) as Border);

            AtlasSprite blotSprite = boostersAtlas["blot.small"];

            // The blot starts hidden and the add icon shown, the same empty look that
            // SetBooster(null) produces.
            blot = (new TexturedRect().SetSprite(blotSprite * slotScale, SpriteSetMode.textureAndSize) as TexturedRect)
                .Style("center:0px;middle:0px;z-index:2;")
                .AppendTo(this)
                .Hide() as TexturedRect;

            icon = new TexturedRect()
                .Style("center:0px;middle:0px;z-index:5;")
                .AppendTo(this) as TexturedRect;

            onTap += TapAction;

            glow = (new Border(new ScreenHeight(0.0315f))
                .SetSprite(boostersAtlas["slot.glow"], new Unit(24f))
                .Style("width:100%;height:100%;pixel-correction:-0.02#sh;z-index:-2;")
                .Hide()
                .SetOuter()
                .AppendTo(this) as Border);

            Atlas mapAtlas = Atlas.Get("cityMap");

            addIcon = (new TexturedRect().SetSprite(mapAtlas["boosters.add"], SpriteSetMode.textureAndSize) as TexturedRect)
                .Style("center:0px;middle:0px;z-index:10;")
                .AppendTo(this) as TexturedRect;            

            border.SetSprite(boostersAtlas["border.normal"], new Unit(12f));

            this.target = target;
        }

        public event Action<bool> onBoosterWindowTogled;
        public event Action<Booster> onBoosterChanged;

        void TapAction(Element sender, Event evnt)
        {
            Helpers.PlayClickSound(SoundActionID.tap_common);

            // The window adds itself to the root in its constructor, so no reference is kept here;
            // it reports back through BoosterChanged.
            new BoosterSelectWindow(BoosterChanged, _currentBooster, target, car, activity);

            if (onBoosterWindowTogled != null)
                onBoosterWindowTogled(true);
        }

        void BoosterChanged(Booster booster)
        {
            // Raised on every close, including escape, which passes back the booster the window
            // opened with.
            if (onBoosterWindowTogled != null)
                onBoosterWindowTogled(false);

            // An unchanged choice, as on cancel, stops here without redrawing or raising
            // onBoosterChanged.
            if (booster == _currentBooster) return;

           _currentBooster = booster;
            SetBooster(booster);
        }

        void SetBooster(Booster booster)
        {
            this.booster = booster;

            // Listeners are told before the visuals change.
            if (onBoosterChanged != null)
                onBoosterChanged(booster);

            if (booster == null)
            {
                border.SetSprite(boostersAtlas["border.normal"], new Unit(12f));
                blot.Hide();
                icon.Hide();
                addIcon.Show();
            }
            else
            {
                addIcon.Hide();
                blot.Show();
                icon.Show();               

                // Only normal, special and legendary set colours here; any other tier keeps the
                // border and blot colour already set.
                switch (booster.tier)
                {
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

                BundleManager.GetBundle("icon_small", (bundle) =>
                {
                    // Skips the texture if the slot was removed before the bundle arrived.
                    if (removed) return;

                    Texture txt = bundle.GetObject<Texture>("booster_" + (int)booster.id);

                    // Textures are sized relative to a 760-pixel base, then scaled by slotScale.
                    // For example, a 380-pixel-wide texture gives 0.5 × 1.4 = 0.7 screen heights.
                    icon.width = new Unit((float)txt.width / 760f * slotScale, SUnit.screenHeight);
                    icon.height = new Unit((float)txt.height / 760f * slotScale, SUnit.screenHeight);

                    icon.SetTexture(txt);
                });
            }
        }

        enum Routine
        {
            fadeIn,
            fadeOut,
            idle
        }

        /// <summary>
        /// Defaults to fadeIn, the enum's first value, so a new slot fades in over its first 0.25 s
        /// of updates without a call to FadeInSlot.
        /// </summary>
        Routine currentRoutine;
        float routineProgress;

        /// <summary>
        /// Restarts from alpha 0 even if a fade is under way.
        /// </summary>
        public void FadeInSlot()
        {
            routineProgress = 0;
            currentRoutine = Routine.fadeIn;
        }

        public void FadeOutSlot()
        {
            routineProgress = 0;
            currentRoutine = Routine.fadeOut;
        }

        public override void Update()
        {
            base.Update();

            switch (currentRoutine)
            {
                case Routine.fadeIn:
                    // At 4 per second the fade takes 0.25 s; at progress 0.5 every part is at half
                    // alpha.
                    routineProgress += Time.deltaTime * 4f;

                    if (routineProgress >= 1)
                    {
                        routineProgress = 1;
                        currentRoutine = Routine.idle;
                    }

                    // The same white colour with the fading alpha goes to the slot and each part,
                    // so they fade together.
                    Color targetColor = new Color(1, 1, 1, routineProgress);

                    color = targetColor;
                    border.color = targetColor;
                    blot.color = targetColor;
                    icon.color = targetColor;
                    addIcon.color = targetColor;
                    break;
                case Routine.fadeOut:
                    routineProgress += Time.deltaTime * 4f;

                    // Fade-out ends at alpha 0 and idle; the slot stays in the tree, only
                    // invisible.
                    if (routineProgress >= 1)
                    {
                        routineProgress = 1;
                        currentRoutine = Routine.idle;
                    }

                    Color targetColor2 = new Color(1f, 1f, 1f, 1 - routineProgress);

                    color = targetColor2;
                    border.color = targetColor2;
                    blot.color = targetColor2;
                    icon.color = targetColor2;
                    addIcon.color = targetColor2;
                    break;
            }
        }
    }
}
