/*
 * Builds the top bar shown over the game's screens: a back or burger button, the player's level
 * with an experience bar, silver and gold counters, the selected car's class, rating and name, and
 * a fuel plate. The constructor builds the element tree on the GUI root and subscribes to
 * Car.onCarSelected, PlayerState.onStateChange and Manager.onCarUpgradeInstalled, and Remove
 * unsubscribes from all three. StateChanged animates a change only while the bar is realVisible;
 * otherwise it only records the new value, and ShowAction copies everything from PlayerState again
 * when the bar is shown. The silver and gold counters use static Incrementors, so every instance
 * of the bar shares them.
 */
using System;
using System.Collections.Generic;

using DB.Cars;
using DB.Progress;
using DB.Events;
using DB.GUI.PremiumShop;
using DB.GUI.Popup;

using LanteTra;
using LanteTra.UI.Font;
using LanteTra.UI;
using LanteTra.UI.DragDrop;

using UnityEngine.EventSystems;
using UnityEngine.Experimental.Rendering;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.iOS;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI
{
    using UI = LanteTra.UI;
    using Rect = LanteTra.UI.Rect;
    using Font = LanteTra.UI.Font.Font;
    using Environment = LanteTra.Environment;

    public class TopBar_Legacy : Rect
    {
        UI.TexturedRect backButton;
        UI.TexturedRect carRatingHolder;
        UI.TexturedRect fuelHolder;
        Environment environment;

        /// <summary>
        /// Static, so all bars share these two; StateChanged points their onUpdate at the bar that
        /// handled the latest change, and SetSilver and SetGold check removed for that reason.
        /// </summary>
        static Incrementor silverIncrement = new Incrementor(0.5f);
        static Incrementor goldIncrement = new Incrementor(0.5f);

        /// <summary>
        /// Loaded once for the class and shared. It drives the marker at the end of the experience
        /// bar, and StateChanged plays it on each experience change.
        /// </summary>
        static UI.SpriteClip expaClip = new UI.SpriteClip(0, 4, 0.25f, Resources.Load<Texture>("texture/animTest"), new Vector2(32,16), new Unit(0.0421f, SUnit.screenHeight), new Unit(0.021f, SUnit.screenHeight));
        /// <summary>
        /// The last silver and gold amounts seen. StateChanged compares a new amount against them
        /// to choose a green or red flash.
        /// </summary>
        int lastSilver;
        int lastGold;

        UI.Label silverLabel;
        UI.Label goldLabel;
        UI.Label fuelLabel;
        UI.Label levelLabel;
        UI.Label carNameLabel;
        UI.Label carRating;

        UI.StretchHorizontal levelProgress;
        /// <summary>
        /// Experience progress at the previous change. StateChanged uses it to split a level-up
        /// animation into the part before the level's maximum and the part after it.
        /// </summary>
        LevelProgress lastLevelProgress;
        UI.SpriteAnimator animator;
        UI.Element middleHolder;

        UI.Element premiumIcon;
        UI.Element fuelIcon;
        UI.Element unlimitedIcon;

        UI.Element backLight;

        UI.Atlas atlas;

        AccauntType accauntType;
        bool fuelLimited;
        int lastTimerValue = -1;

        /// <summary>
        /// When desableShop is true, the bank button is drawn desaturated and grey and gets no tap
        /// handler.
        /// </summary>
        public TopBar_Legacy(Environment environment, bool desableShop = false)
        {
            this.environment = environment;

            #region Fonts
            atlas = Atlas.Get("shared");
            Font fontRegular = Font.Get();
            var nfi = Helpers.numberFormat;

            #endregion
            // A z-index of 100 keeps the bar above screen content. It is appended to the GUI root,
            // not to the environment.
            Style("width:100%;height:0.11sh;z-index:100;top:0sh;").AppendToRoot().SetName("topBar");

            backLight = new UI.TexturedRect()
                .SetSprite(LanteTra.UI.Atlas.Get("shared")["topbar.light"])
                .Style("z-index:1;width:100%;top:0.0sh;")
                .AppendTo(this)
                .SetName("background");
            // This material is passed to the level, currency and middle plates and both ears, so
            // they draw with the backlight's material.
            var backLightMaterial = backLight.GetMaterial();

            backButton = new UI.TexturedRect()
                .SetSprite(atlas["topbar.backButton"])
                .Style("z-index:10;left:0px;")
                .AppendTo(this)
                .SetName("backButton") as UI.TexturedRect;
            // A separate see-through Rect on top of the button sprite, 0.11sh wide and full
            // height, takes the touch. It calls environment.Escape on finger up whichever sprite
            // (back or burger) is shown.
            new Rect().Style("z-index:11;left:0px;width:0.11sh;height:100%;")
                .AppendTo(this).SetName("backButtonControl")
                .OnFingerUp(
                    (s, e) =>
                    {
                        this.environment.Escape();
                    }
                );

            var levelHolder = new UI.TexturedRect(backLightMaterial)
                .SetSprite(atlas["topbar.level"])
                .Style("z-index:10;left:0.082sh;")
                .AppendTo(this)
                .SetName("level");
            new UI.Label(fontRegular, new Unit(0.026f, SUnit.screenHeight), UI.Font.TextAlign.right, UI.Font.TextVAlign.top)
                .SetLineHeight(1f)
                .SDF_SetThreshold(0.21f, 0.5f)
                .SetText(Localization.GetString("topBar.label.level"))
                .Style("width:0.12sh;height:0.0315sh;top:0.0224sh;left:0sh;z-index:10;")
                .AppendTo(levelHolder);
            levelLabel = new UI.Label(fontRegular, new Unit(0.032f, SUnit.screenHeight), UI.Font.TextAlign.left, UI.Font.TextVAlign.top)
                .SetLineHeight(1f)
                .SDF_SetThreshold(0.15f, 0.45f)
                .SetText(PlayerState.level.ToString())
                .Style("width:0.12sh;height:0.0315sh;top:0.017sh;left:0.13sh;z-index:10;")
                .AppendTo(levelHolder)
                .SetName("levelNumber") as UI.Label;

            lastLevelProgress = PlayerState.GetLevelProgress();

            var expaHolder = new UI.StretchHorizontal(new Unit(0.0026f, SUnit.screenHeight))
                .SetSprite(atlas["topbar.expa.back"], new Unit(2f))
                .Style("left:0.028sh;top:0.0618sh;width:0.164sh;")
                .Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
                .SetMatrixMeshModif(new Vector4(0f, 0f, 0.4f, 0f))
                .AppendTo(levelHolder);
            levelProgress = new UI.StretchHorizontal(new Unit(0.0026f, SUnit.screenHeight))
                .SetSprite(atlas["topbar.expa.current"], new Unit(2f))
                .Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
                .SetMatrixMeshModif(new Vector4(0f, 0f, 0.4f, 0f))
                .AppendTo(expaHolder) as UI.StretchHorizontal;
            // The width is a percentage of expaHolder: a progress of 0.35 gives a fill of 35%.
            levelProgress.width = new Unit((lastLevelProgress.progress*100)  , SUnit.percent);

            // The marker is a child of the fill and is placed at right:-0.012sh, so it moves with
            // the fill's right end.
            new UI.TexturedRect()
                .PrepareAnimator(out animator)
                .Style("right:-0.012sh;middle:0px;")
                .AppendTo(levelProgress)
                .SetOuter(levelHolder);

            // The animator scales the marker's size in ping-pong over two loops. Sample shows its
            // first frame until StateChanged calls Play.
            animator.SetAffect(UI.ApriteAnimatorAffect.size).clip = expaClip;
            animator.SetLoopMode(UI.SpriteAnimatorLoopMode.pingPong);
            animator.Sample();
            animator.loopCount = 2;

            var currencyHolder = new UI.TexturedRect(backLightMaterial)
                .SetSprite(atlas["topbar.currency"])
                .Style("z-index:10;right:0.0px;")
                .AppendTo(this)
                .SetName("currency");


            new UI.TexturedRect()
               .SetSprite(atlas["icon.silver.16"])
               .Style("z-index:3;left:0.0486sh;top:0.0118sh;")
               .AppendTo(currencyHolder);
            new UI.TexturedRect()
                .SetSprite(atlas["icon.gold.16"])
                .Style("z-index:3;left:0.0486sh;top:0.0447sh;")
                .AppendTo(currencyHolder);

            silverLabel = new UI.Label(fontRegular, new Unit(0.027f, SUnit.screenHeight), UI.Font.TextAlign.right, UI.Font.TextVAlign.top)
                .MakeDynamic()
                .SetLineHeight(1.0f)
                .SDF_SetThreshold(0.13f, 0.5f)
                .SetText(PlayerState.silver.ToString("N", nfi))
                .Style("width:0.1052sh;height:0.0315sh;top:0.005sh;right:0.09sh;z-index:5;")
                .AppendTo(currencyHolder)
                .SetName("silver") as UI.Label;
            // The shared incrementor starts at the current silver, so the first smooth change
            // counts from this amount and not from zero.
            silverIncrement.SetValue(lastSilver = PlayerState.silver);

            goldLabel = new UI.Label(fontRegular, new Unit(0.027f, SUnit.screenHeight), UI.Font.TextAlign.right, UI.Font.TextVAlign.top)
                .MakeDynamic()
                .SetLineHeight(1.0f)
                .SDF_SetThreshold(0.13f, 0.5f)
                .SetText(PlayerState.gold.ToString("N", nfi))
                .Style("width:0.1052sh;height:0.0315sh;top:0.037sh;right:0.09sh;z-index:5;color:#f8cb43;")
                .AppendTo(currencyHolder)
                .SetName("gold") as UI.Label;
            // Same for gold: the shared incrementor starts at the current amount.
            goldIncrement.SetValue(lastGold = PlayerState.gold);

            var currencyShopButton = new UI.TexturedRect()
                .SetSprite(atlas["topbar.bank"])
                .Style("z-index:3;right:0.0078sh;top:0.0039sh;")
                .AppendTo(currencyHolder);
            // The else covers only the single statement after it, the onTap subscription, so a
            // disabled shop button stays visible but does nothing.
            if (desableShop)
            {
                currencyShopButton.Render_Correction(RMode_Correction.saturation).saturation = 0f;
                currencyShopButton.color = new Color(0.7f, 0.7f, 0.7f);
            } else
            currencyShopButton.onTap += (s, e) =>
            {
                Shop.OpenShop(ShopPartition.auto);
            };
            #region MIDDLE
            middleHolder = new UI.TexturedRect(backLightMaterial)
                .SetSprite(atlas["topbar.middle.body"])
                .Style("z-index:10;center:0px;width:0.3092sh;top:0sh;")
                .AppendTo(this)
                .SetName("middle");

            var leftEar = new UI.TexturedRect(backLightMaterial)
                .SetSprite(atlas["topbar.middle.left"])
                .Style("z-index:0;right:100%;")
                .AppendTo(middleHolder)
                .SetName("earLeft")
                .SetOuter();
            // At build time the red ear is chosen for fuel of 4 or less. Afterwards
            // UpdateFuelContainer picks the sprite.
            var rightEar = new UI.TexturedRect(backLightMaterial)
                .SetSprite((PlayerState.fuel <= 4)?atlas["topbar.middle.right.red"]: atlas["topbar.middle.right"])
                .Style("z-index:0;left:100%;")
                .AppendTo(middleHolder)
                .SetName("earRight")
                .SetOuter();

            carRatingHolder = new UI.TexturedRect()
                .SetSprite(atlas["car.class.a"])
                .Style("z-index:3;left:0.031sh;top:0.022sh;")
                .AppendTo(leftEar)
                .SetName("pointsHolder") as UI.TexturedRect;
            carRating = new UI.Label(fontRegular, new Unit(0.027f, SUnit.screenHeight), UI.Font.TextAlign.center, UI.Font.TextVAlign.top)
                .MakeDynamic()
                .SetLineHeight(1.0f)
                .SDF_SetThreshold(0.13f, 0.5f)
                .Style("width:0.0618sh;height:0.0315sh;top:0.019sh;left:0.061sh;z-index:5;")
                .AppendTo(leftEar)
                .SetName("pointsNumber") as UI.Label;

            // fuelHolder is the right ear itself. Its sprite switches between the normal and red
            // plate.
            fuelHolder = rightEar as UI.TexturedRect;
            fuelIcon = new UI.TexturedRect()
                .SetSprite(atlas["icon.fuel"])
                .Style("z-index:3;left:0.035sh;top:0.025sh;")
                .AppendTo(rightEar);
            fuelLabel = new UI.Label(fontRegular, new Unit(0.027f, SUnit.screenHeight), UI.Font.TextAlign.left, UI.Font.TextVAlign.top)
                .MakeDynamic()
                .SetLineHeight(1.0f)
                .SDF_SetThreshold(0.13f, 0.5f)
                .SetText(PlayerState.fuel + "/" + PlayerState.maxFuel)
                .Style("width:0.0618sh;height:0.0315sh;top:0.02sh;left:0.07sh;z-index:5;")
                .AppendTo(rightEar)
                .SetName("fuelNumber") as UI.Label;

            // Kept on one line so a value such as "12/20" does not wrap inside the narrow label.
            fuelLabel.fontParams.multyline = false;

            // The premium and unlimited icons sit in the same place. ChackFuelHolder shows at most
            // one of them.
            premiumIcon = new UI.TexturedRect()
                .SetSprite(atlas["topbar.middle.premium"])
                .Style("z-index:3;left:0.047sh;top:0.013sh;")
                .AppendTo(rightEar);
            unlimitedIcon = new UI.TexturedRect()
                .SetSprite(atlas["topbar.middle.unlim"])
                .Style("z-index:3;left:0.047sh;top:0.013sh;")
                .AppendTo(rightEar);

            // A tap on the fuel ear opens FuelWindow for free accounts; any other account type
            // gets a PremiumAccauntReward instead.
            rightEar.OnTap(
                (s, e) =>
                {
                    if (PlayerState.accauntType == AccauntType.free)
                    {
                        FuelWindow.Open();
                    }
                    else
                    {
                        new PremiumAccauntReward();
                    }
                        
                }
            );

            carNameLabel = new UI.Label(fontRegular, new Unit(0.036f, SUnit.screenHeight), UI.Font.TextAlign.center, UI.Font.TextVAlign.top)
                .MakeDynamic()
                .SetLineHeight(1.0f)
                .SDF_SetThreshold(0.13f, 0.5f)
                .SetText(Localization.GetString("topBar.car.haveNo"))
                .Style("width:100%;height:0.0315sh;top:0.018sh;center:0.0px;z-index:5;")
                .AppendTo(middleHolder)
                .SetName("carName") as UI.Label;
            #endregion MIDDLE

            // If a car is already selected, its class, rating and name are filled in now.
            // Otherwise the name label keeps the "no car" text until onCarSelected fires.
            Car.onCarSelected += SelectCar;
            PlayerState.onStateChange += StateChanged;
            if (Car.selected != null) SelectCar(Car.selected);

            // A see-through layer over the middle 80% of the name plate, at z-index 20 above the
            // labels, catches taps for renaming the car.
            new Rect()
                .Style("width:80%;height:100%;center:0px;z-index:20;")
                .AppendTo(middleHolder)
                .onTap += RenameTap
                ;

            Manager.onCarUpgradeInstalled += CarUpgradeInstalled;

            // Sets the fuel icons and label for the account type before the bar is first shown;
            // until then all three icons and the label are visible.
            ChackFuelHolder();
        }

        /// <summary>
        /// Only the sprite changes; the tap area above it still calls environment.Escape.
        /// </summary>
        public void SwitchToBurger()
        {
            backButton.SetSprite(atlas["topbar.burgerButton"]);
        }

        public void SwitchToBackButton()
        {
            backButton.SetSprite(atlas["topbar.backButton"]);
        }

        /// <summary>
        /// Only the rating is refreshed, and only for the selected car. The class sprite and name
        /// stay as they are.
        /// </summary>
        void CarUpgradeInstalled(Cars_UpgradeInstalled evnt)
        {
            if (evnt.car == Car.selected)
            {
                CarScores scores = evnt.car.GetCarScores();
                carRating.SetText(scores.rating.ToString());
            }
        }

        /// <summary>
        /// Opens the on-screen keyboard with the current name and polls it every update. A
        /// 20-character entry is cut to its first 17 and written back into the keyboard. On done
        /// the selected car is renamed, the label is set and progress is saved. Cancelling, or
        /// removing the bar, stops the polling without renaming.
        /// </summary>
        void RenameTap(UI.Element pSender, UI.Event pEvent)
        {
            if (Car.selected != null)
            {
                TouchScreenKeyboard keyBoard = TouchScreenKeyboard.Open(Car.selected.name);
                // Declared as null first so the lambda can capture the updater and disable itself.
                UpdatableObject updater = null;
                updater = new UpdatableObject(dT => 
                {
                    if (keyBoard.wasCanceled || removed)
                    {
                        updater.Disable();
                    }   
                    else
                    {
                        string text = keyBoard.text;
                        if (text.Length > 17)
                        {
                            text = text.Substring(0, 17);
                            keyBoard.text = text;
                        }
                        if (keyBoard.done)
                        {
                            Car.selected.name = text;
                            carNameLabel.SetText(Car.selected.name);
                            GameProgress.Save();
                            updater.Disable();
                        }
                    }

                }, -1f);
                updater.Enable();
            }
        }

        /// <summary>
        /// Slides the middle plate and the backlight to a top of -0.09; ShowMiddle brings both back
        /// to 0.
        /// </summary>
        public void HideMiddle()
        {
            middleHolder.Animate(0.3f, CurvesPrefab.smoothStart, new Animations.Top(-0.09f));
            backLight.Animate(0.3f, CurvesPrefab.smoothStart, new Animations.Top(-0.09f));
        }
        public void ShowMiddle()
        {
            middleHolder.Animate(0.3f, CurvesPrefab.smoothStop, new Animations.Top(0));
            backLight.Animate(0.3f, CurvesPrefab.smoothStop, new Animations.Top(0));
        }
        /// <summary>
        /// Moves the whole bar, and the backlight with it, to a top of -0.09; ShowBar brings both
        /// back to 0.
        /// </summary>
        public void HideBar()
        {
            this.Animate(0.3f, CurvesPrefab.smoothStart, new Animations.Top(-0.09f));
            backLight.Animate(0.3f, CurvesPrefab.smoothStart, new Animations.Top(-0.09f));
        }
        public void ShowBar()
        {
            this.Animate(0.3f, CurvesPrefab.smoothStart, new Animations.Top(0));
            backLight.Animate(0.3f, CurvesPrefab.smoothStart, new Animations.Top(0));
        }

        /// <summary>
        /// Class A to D each have a badge sprite; any other class keeps the previous car's badge.
        /// </summary>
        void SelectCar(Car car)
        {
            #region CAR_INDICATOR
            switch (car.prefab.carClass)
            {
                case CarClass.A:
                    carRatingHolder.SetSprite(atlas["car.class.a"]);
                    break;
                case CarClass.B:
                    carRatingHolder.SetSprite(atlas["car.class.b"]);
                    break;
                case CarClass.C:
                    carRatingHolder.SetSprite(atlas["car.class.c"]);
                    break;
                case CarClass.D:
                    carRatingHolder.SetSprite(atlas["car.class.d"]);
                    break;
            }

            CarScores scores = car.GetCarScores();
            carRating.SetText(scores.rating.ToString());
            #endregion
            carNameLabel.SetText(car.name);
        }

        /// <summary>
        /// The red plate is shown for fuel of 3 or less: fuel 3 turns it red, fuel 4 keeps it
        /// normal.
        /// </summary>
        void UpdateFuelContainer()
        {
            fuelHolder.SetSprite((PlayerState.fuel <= 3) ? atlas["topbar.middle.right.red"] : atlas["topbar.middle.right"]);
        }

        /// <summary>
        /// Unsubscribing here stops the static PlayerState and Car events from calling into a
        /// removed bar.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            PlayerState.onStateChange -= StateChanged;
            Car.onCarSelected -= SelectCar;
            Manager.onCarUpgradeInstalled -= CarUpgradeInstalled;
        }

        /// <summary>
        /// Sets the labels directly, with no counting or flash, and stores the last values, because
        /// changes made while the bar was hidden only updated those values. The experience bar
        /// jumps to the current progress.
        /// </summary>
        protected override void ShowAction()
        {
            base.ShowAction();
            SetSilver(PlayerState.silver);lastSilver = PlayerState.silver;
            SetGold(PlayerState.gold); lastGold = PlayerState.gold;
            LevelProgress progress = PlayerState.GetLevelProgress();
            levelProgress.width = new Unit(progress.progress * 100, SUnit.percent);
            levelLabel.SetText(PlayerState.level.ToString());
            lastLevelProgress = progress;
            if (Car.selected != null) SelectCar(Car.selected);

            UpdateFuelContainer();
        }

        void StateChanged(PlayerState.State state, int delta)
        {
            LevelProgress lp;
            switch (state)
            {
                case PlayerState.State.expa:
                    
                    
                    lp = PlayerState.GetLevelProgress();
                    
                    // While hidden, nothing animates; only lastLevelProgress is updated, and
                    // ShowAction sets the width later.
                    if (realVisible)
                    {
                        animator.Play(0, 1);
                        // Level-up case. With a previous current of 80, a new current of 130 and
                        // maxExpa 100: expaPerFrame is 50 and partTime is (100-80)/50 = 0.4. The
                        // bar fills to 100% in 0.2s, then resets to 0 and grows to the new level's
                        // progress in 0.3s, 0.5s in all.
                        if (lp.current >= lp.maxExpa)
                        {
                            float expaPerFrame = lp.current - lastLevelProgress.current;
                            float partTime = (lp.maxExpa - lastLevelProgress.current) / expaPerFrame;

                            levelProgress.StopAnimation(false);
                            levelProgress.Animate(0.5f * partTime, () => 
                            {
                                levelProgress.width = new Unit(0,SUnit.percent);
                                // Progress is read again after the fill so that the width and
                                // level label match the new level.
                                lp = PlayerState.GetLevelProgress();
                                lastLevelProgress = lp;
                                levelLabel.SetText((PlayerState.level).ToString());
                                levelProgress.Animate(0.5f * (1 - partTime), ()=> { },
                                    new Animations.Width(lp.progress * 100)
                                );
                            }, new Animations.Width(100));
                        }
                        else
                        {
                            levelProgress.Animate(0.5f, () => { },
                                new Animations.Width(lp.progress * 100)
                            );
                        }
                    }
                    // Stored even while hidden, so the next animation starts from the current
                    // value.
                    lastLevelProgress = lp;
                   
                    break;
                // The level label is set in the level-up animation above and in ShowAction, so
                // nothing is done here.
                case PlayerState.State.level:
                    break;
                case PlayerState.State.silver:
                    if (realVisible)
                    {
                        // The shared incrementor counts from its previous value to the new amount,
                        // calling SetSilver of this bar for each step.
                        silverIncrement.SetValueSmooth(PlayerState.silver);
                        silverIncrement.onUpdate = SetSilver;
                        // Green flash on a gain, red on a loss or no change: 0.2s to the colour,
                        // 0.4s hold, 0.2s back to white. StopAnimation comes first so quick
                        // changes do not queue several flashes.
                        if(PlayerState.silver > lastSilver)
                        {
                            silverLabel.StopAnimation(false);
                            silverLabel.Animate(0.2f, new Animations.Color(new Color(0.5f, 1.0f, 0.5f)));
                            silverLabel.Animate(0.4f, new Animations.Delay());
                            silverLabel.Animate(0.2f, new Animations.Color(new Color(1f, 1.0f, 1.0f)));
                        }
                        else
                        {
                            silverLabel.StopAnimation(false);
                            silverLabel.Animate(0.2f, new Animations.Color(new Color(1f, 0.5f, 0.5f)));
                            silverLabel.Animate(0.4f, new Animations.Delay());
                            silverLabel.Animate(0.2f, new Animations.Color(new Color(1f, 1.0f, 1.0f)));
                        }

                    }
                    lastSilver = PlayerState.silver;
                    break;
                case PlayerState.State.gold:
                    if (realVisible)
                    {
                        // Gold works like silver, with its own shared incrementor and flash.
                        goldIncrement.SetValueSmooth(PlayerState.gold);
                        goldIncrement.onUpdate = SetGold;
                        if (PlayerState.gold > lastGold)
                        {
                            goldLabel.StopAnimation(false);
                            goldLabel.Animate(0.2f, new Animations.Color(new Color(0.5f, 1.0f, 0.5f)));
                            goldLabel.Animate(0.4f, new Animations.Delay());
                            goldLabel.Animate(0.2f, new Animations.Color(new Color(1f, 1.0f, 1.0f)));
                        }
                        else
                        {
                            goldLabel.StopAnimation(false);
                            goldLabel.Animate(0.2f, new Animations.Color(new Color(1f, 0.5f, 0.5f)));
                            goldLabel.Animate(0.4f, new Animations.Delay());
                            goldLabel.Animate(0.2f, new Animations.Color(new Color(1f, 1.0f, 1.0f)));
                        }

                    }
                    lastGold = PlayerState.gold;
                    break;
                case PlayerState.State.fuel:
                    // The fuel text is updated only for free accounts, since other accounts hide
                    // the label. The flash is green whether fuel rose or fell.
                    if(PlayerState.accauntType == AccauntType.free)
                    {
                        if (realVisible)
                        {
                            fuelLabel.SetText(PlayerState.fuel + "/" + PlayerState.maxFuel);
                            fuelLabel.StopAnimation(false);
                            fuelLabel.Animate(0.2f, new Animations.Color(new Color(0.5f, 1.0f, 0.5f)));
                            fuelLabel.Animate(0.4f, new Animations.Delay());
                            fuelLabel.Animate(0.2f, new Animations.Color(new Color(1f, 1.0f, 1.0f)));
                        }
                        else
                        {
                            fuelLabel.SetText(PlayerState.fuel + "/" + PlayerState.maxFuel);
                        }
                        UpdateFuelContainer();
                    }
                    break;
                // Unlimited fuel and account type both decide which fuel icon shows, so both
                // rebuild the plate.
                case PlayerState.State.unlimitedFuel:
                    ChackFuelHolder();
                    break;
                case PlayerState.State.accauntType:
                    ChackFuelHolder();
                    break;
                case PlayerState.State.maxFuel:
                    // The text changes even for accounts whose label is hidden, so it is current
                    // if the label is shown again.
                    fuelLabel.SetText(PlayerState.fuel + "/" + PlayerState.maxFuel);
                    break;
            }
        }

        /// <summary>
        /// For free accounts: premium icon hidden, then the unlimited or limited fuel layout. For
        /// any other account: only the premium icon, no label and the normal plate.
        /// </summary>
        void ChackFuelHolder()
        {
            if (PlayerState.accauntType == AccauntType.free)
            {
                premiumIcon.Hide();
                if (PlayerState.fuelUnlimited)
                {
                    SetUnlimitedFuel();
                }
                else
                {
                    SetLimitedFuel();
                }
            }
            else
            {
                fuelLimited = false;
                fuelIcon.Hide();

                premiumIcon.Show();
                unlimitedIcon.Hide();
                fuelLabel.Hide();
                fuelHolder.SetSprite(atlas["topbar.middle.right"]);
            }
        }
        void SetUnlimitedFuel()
        {
            unlimitedIcon.Show();
            fuelIcon.Hide();
            fuelLimited = false;
            fuelLabel.Hide();
            fuelHolder.SetSprite(atlas["topbar.middle.right"]);
        }
        /// <summary>
        /// The plate's colour is not set here; UpdateFuelContainer sets it on fuel changes and in
        /// ShowAction.
        /// </summary>
        void SetLimitedFuel()
        {
            unlimitedIcon.Hide();
            fuelIcon.Show();
            fuelLimited = true;
            fuelLabel.Show();
            fuelLabel.SetText(PlayerState.fuel + "/" + PlayerState.maxFuel);
        }

        void SetSilver(int amount)
        {
            // Called by the shared incrementor, whose onUpdate may still point at this bar after
            // it was removed.
            if (removed) return;
            silverLabel.SetText(amount.ToString("N", Helpers.numberFormat));
        }
        void SetGold(int amount)
        {
            if (removed) return;
            goldLabel.SetText(amount.ToString("N", Helpers.numberFormat));
        }

        public override void Update()
        {       
            base.Update();
        }
    }
}
