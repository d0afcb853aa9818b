/*
 * Base for the garage bottom-bar buttons. Each button builds a sprite from the garage atlas with a
 * localized caption beneath it and attaches itself to the menu's button holder. It reacts to touch
 * with a hover tint, and a finger-up runs ActivateAction. The owning GarageMainMenu supplies the
 * atlases, label materials and holder, so it must create them before any button is constructed.
 * GarageMainMenu also drives SetEnabled, SlideDown and SlideUp, while subclasses hook in through
 * ActivateAction, BindEvents, UnbindEvents and CheckSign.
 */
using LanteTra;
using LanteTra.UI;
using DB;
using DB.Chest;
using DB.Events;
using DB.GUI.StorageMenu;
// using DB.GUI.Shop; (no such namespace in this version)
using DB.HUD.Pref_Character;
using DB.Initialize;
// using DB.Prefs; (no such namespace in this version)
using DB.Progress;
using DB.Environments;
using DB.GUI.PremiumShop;
using DB.Global;
using LanteTra.UI.Font;
using DB.Events.Handlers;
// using DB.Achievement; (no such namespace in this version)
using DB.Logic;
// using DB.GUI.Scene; (no such namespace in this version)
using DB.GUI.Online;
using DB.GUI.ModeMenu;
using DB.GUI.StreetRacing;
using DB.GUI.Garage.Online;
// using DB.GUI.Garage.BottomBar.Controllers; (no such namespace in this version)
using DB.GUI.Options;
using DB.GUI.Garage.Cars;
using DB.Analitycs;
using DB.Saves;
using Pelvera.TaskExecuter;
using System.Collections.Generic;
using DB.GUI.RaceMenuCore;
using DB.GUI.Garage.StreetRace.CreateRace;

namespace DB.GUI.Garage.BottomBar
{
    public abstract class BottomBarButton : TexturedRect
    {
        public readonly GarageMainMenu bottomMenu;
        public readonly Label label;

        protected TexturedRect sign;
        /// <summary>
        /// Remembers the enabled state so the slide animations can pick a white or grey tint; after
        /// construction only SetEnabled changes it.
        /// </summary>
        bool buttonEnabled;

        /// <summary>
        /// spriteName is a key into the garage atlas and title is a localization key for the
        /// caption.
        /// </summary>
        public BottomBarButton(GarageMainMenu bottomMenu, string spriteName, string title)
        {
            this.bottomMenu = bottomMenu;
            this.SetSprite(bottomMenu.atlasGarage[spriteName]);
            // The caption sits 0.035sh below the button's bottom edge and starts with the
            // available material; SetEnabled swaps it later.
            label = new Label(new Unit(0.029f, SUnit.screenHeight)
            , LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top, bottomMenu.availableLabel)
                .SetLineHeight(1)

                .SDF_SetThreshold(0.21f, 0.48f)
                .SetText(Localization.GetString(title))

                .Style("width:0.1710sh;height:0.0315sh;bottom:-0.035sh;center:0px;z-index:5;")
                .SetOuter(bottomMenu.garageGui.rootNode)
                .AppendTo(this) as Label;

            this.Style("bottom:0.0460sh;z-index:5;pixel-correction:0,0,0,0#sh;")
                .AppendTo(bottomMenu.bottomButtonsHolder);

            buttonEnabled = true;
            // BindEvents is virtual and runs here, inside the base constructor, so an override
            // executes before the subclass constructor body; anything the subclass creates
            // afterwards, such as sign, is still null at that point.
            BindEvents();
        }

        public virtual void ActivateAction()
        {
        }

        /// <summary>
        /// A disabled button ignores input, so its finger handlers and ActivateAction cannot fire,
        /// and it is drawn grey with the unavailable label material.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            buttonEnabled = enabled;
            if (enabled)
            {
                IgnoreEvents(false);
                color = UnityEngine.Color.white;
                label.SetSharedMaterial(bottomMenu.availableLabel);
            }
            else
            {
                IgnoreEvents(true);
                color = UnityEngine.Color.gray;
                label.SetSharedMaterial(bottomMenu.unavailableLabel);
            }
        }

        protected virtual void BindEvents()
        {

            OnFingerOver(OnFingerOverHandle);
            OnFingerOut(OnFingerOutHandle);
            OnFingerUp(OnFingerUpHandle);
        }

        /// <summary>
        /// Counterpart of BindEvents, called from Remove; overrides detach outside subscriptions
        /// made in their BindEvents.
        /// </summary>
        protected virtual void UnbindEvents()
        {
        }
        /// <summary>
        /// Creates the small badge in the top-right corner, hidden at first, then lets CheckSign
        /// decide whether to show it; call it only after the base constructor, since CheckSign
        /// overrides read sign.
        /// </summary>
        protected void CreateSimpleSign()
        {
            sign = new TexturedRect()
                .SetSprite(bottomMenu.atlasShared["upgrade.small"])
                .Style("right:-0.005sh;top:-0.005sh;")
                .AppendTo(this)
                .SetOuter(true)
                .Hide() as TexturedRect;
            CheckSign();
        }

        protected virtual void CheckSign()
        {
        }
        /// <summary>
        /// Shows the badge without consulting CheckSign; does nothing for buttons that never called
        /// CreateSimpleSign.
        /// </summary>
        internal void ForceSign()
        {
            if (sign != null)
                sign.FadeIn(0.15f);
        }

        void OnFingerOverHandle(Element sender, Event evnt)
        {
            // StopAnimation cancels any running hover or slide animation first, then the button is
            // tinted pink and grown slightly through negative pixel correction over 0.1 s.
            sender.StopAnimation(false)
                  .Animate(0.1f,
                  new LanteTra.UI.Animations.Color(new UnityEngine.Color(1, 0.8f, 0.8f)),
                new LanteTra.UI.Animations.PixrlCorrection(new StyleRect(-0.01f, -0.02f, -0.01f, 0, SUnit.screenHeight)));
        }
        void OnFingerOutHandle(Element sender, Event evnt)
        {
            sender.StopAnimation(false)
                  .Animate(0.1f, new LanteTra.UI.Animations.Color(UnityEngine.Color.white), new LanteTra.UI.Animations.PixrlCorrection(0));
        }
        void OnFingerUpHandle(Element sender, Event evnt)
        {
            SoundManager.PlayIntarface("shared.bottom_menu_click");
            ActivateAction();
        }

        internal void SlideDown()
        {
            // Drops the button to -0.08sh while fading alpha to zero; the RGB part stays white or
            // 0.5 grey according to buttonEnabled, so SlideUp fades back to the same tint.
            this.Animate(0.25f, new LanteTra.UI.Animations.Bottom(-0.08f), new LanteTra.UI.Animations.Color(buttonEnabled ? new UnityEngine.Color(1, 1, 1, 0) : new UnityEngine.Color(0.5f, 0.5f, 0.5f, 0)));
            label.Animate(0.25f, new LanteTra.UI.Animations.Bottom(-0.075f));
        }

        internal void SlideUp()
        {
            // Clears any pixel correction left by a hover that the slide-out cut short, so the
            // button returns at its normal size.
            pixelSizeCorrect = new StyleRect(0, 0, 0, 0, SUnit.screenHeight);
            this.Animate(0.25f, CurvesPrefab.smoothStop, new LanteTra.UI.Animations.Bottom(0.046f), new LanteTra.UI.Animations.Color(buttonEnabled ? new UnityEngine.Color(1, 1, 1, 1) : new UnityEngine.Color(0.5f, 0.5f, 0.5f, 1)));
            label.Animate(0.25f, new LanteTra.UI.Animations.Bottom(-0.035f));
        }

        public override void Remove()
        {
            // Subscriptions are removed before the element itself is torn down.
            UnbindEvents();
            base.Remove();
        }
    }
}
