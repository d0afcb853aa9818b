/*
 * Builds the garage's bottom menu bar: a centered holder with seven section buttons over a tiled
 * background strip, both raised by the device's bottom safe-area inset. The constructor has to
 * compute that inset first, because button placement and background scaling both read it. Activate
 * and Deactivation slide the background and the buttons in or out together. EnableButtons toggles
 * each button from explicit flags, and EnableAvailableButton feeds it saved progress flags. Two
 * shared label materials, one white and one grey, are created before the buttons, and each button
 * is given this bar.
 */
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using LanteTra.UI.Font;
using System;
using UnityEngine;

namespace DB.GUI.Garage.BottomBar
{
    public class BottomBar : LanteTra.UI.Rect {

        public readonly GarageMainMenu toolkit;
        /// <summary>
        /// Bottom safe-area inset as a fraction of screen height, reduced to 90%, and zero on
        /// devices with no inset. It raises the holder, scales the background and lengthens the
        /// hide offset.
        /// </summary>
        float safeAreaOffset;
        public LanteTra.UI.Rect buttonsHolder;
        BottomBarButton[] buttons;
        CharacterButton buttonCharacter;
        UpgradeButton buttonUpgrade;
        CarsButton buttonCars;
        OnlineButton buttonOnline;
        StorageButton buttonStorage;
        ShopButton buttonShop;
        RaceButton buttonRace;
        LanteTra.UI.TexturedRect background;

        public BottomBar(GarageMainMenu toolkit)
        {
            this.toolkit = toolkit;

            // Inits must run first: CreateButton and CreateBackground both read safeAreaOffset,
            // which is still 0 before this call.
            Inits();
            CreateButton();
            CreateBackground();
        }

        void Inits()
        {
            // Example: a 68 px inset on a 2000 px tall screen gives 0.034, and the next line turns
            // that into 0.0306.
            safeAreaOffset = LanteTra.UI.GUI.safeAreaOffsets.bottom / LanteTra.UI.GUI.screenHeight;
            safeAreaOffset *= 0.9f;
        }

        public Material availableLabel { get; private set;}
        public Material unavailableLabel { get; private set;}
        
        /// <summary>
        /// Each call makes two new SDF label materials on the glyph atlas texture that differ only
        /// in tint, full white for availableLabel and 50% grey for unavailableLabel, and replaces
        /// any earlier pair.
        /// </summary>
        public void CreateButtonMaterials()
        {
            string[] materialKeys = new string[] 
            {
                "SGUI_CORRECTION_SATURATION_OFF",
                "SGUI_MESH_COLOR_OFF",
                "SGUI_CLIP_NONE",
                "SGUI_TINT_MULTIPLAY",
                "SGUI_VETREX_PROCESS_NONE",
                "SGUI_STENCIL_OFF"
            };

            Material material = new Material(LanteTra.UI.Label.sdfShaderNormal);
            availableLabel = material;
            material.SetTexture("_MainTex", LanteTra.UI.Font.Packer.GlyphPacker.texture);
            material.SetFloat("_Smooth", 0.06f);
            material.SetFloat("_Threshold", 0.5f);
            material.SetColor("_Color", new UnityEngine.Color(1,1,1,1));
            material.SetFloat("_BotCrop", 2000);
            material.SetFloat("_TopCrop", 0);
            material.SetFloat("_LeftCrop", 0);
            material.SetFloat("_RightCrop", 4000);
            material.SetVector("_uvOffset", new Vector4(0, 0, 1, 1));
            material.shaderKeywords = materialKeys;

            material = new Material(LanteTra.UI.Label.sdfShaderNormal);
            unavailableLabel = material;
            material.SetTexture("_MainTex", LanteTra.UI.Font.Packer.GlyphPacker.texture);
            material.SetFloat("_Smooth", 0.06f);
            material.SetFloat("_Threshold", 0.5f);
            material.SetColor("_Color", new UnityEngine.Color(0.5f,0.5f,0.5f,1));
            material.SetFloat("_BotCrop", 2000);
            material.SetFloat("_TopCrop", 0);
            material.SetFloat("_LeftCrop", 0);
            material.SetFloat("_RightCrop", 4000);

            material.SetVector("_uvOffset", new Vector4(0, 0, 1, 1));
            
            material.shaderKeywords = materialKeys;
        }

        void CreateButton()
        {

            // The materials are made before the buttons, which receive this bar in their
            // constructors.
            CreateButtonMaterials();



            /// Button holder
            buttonsHolder = new LanteTra.UI.Rect().SetName("bottomBarHolder")
                .Style("bottom:0sh;center:0px;width:1.28sh;height:0.182sh;")
                .AppendToRoot() as LanteTra.UI.Rect;
                       
            /// Buttons
            buttons = new BottomBarButton[7];
            // Array order sets the order in which the activate and deactivate sequences move the
            // buttons.
            buttons[0] = buttonCharacter = new CharacterButton(this);
            buttons[1] = buttonUpgrade = new UpgradeButton(this);
            buttons[2] = buttonCars = new CarsButton(this);
            buttons[3] = buttonOnline = new OnlineButton(this);
            buttons[4] = buttonStorage = new StorageButton(this);
            buttons[5] = buttonShop = new ShopButton(this);
            buttons[6] = buttonRace = new RaceButton(this);

            // With no inset the style's bottom:0sh stays; otherwise the holder sits the inset's
            // height above the screen edge.
            if (safeAreaOffset > 0) {
                buttonsHolder.bottom = new ScreenHeight(safeAreaOffset);
            }
        }

        void CreateBackground()
        {
            LanteTra.UI.AtlasSprite backSpite  = toolkit.atlasGarage["botbar.loop"];
            // Grows the strip so it also covers the inset area; with no inset the factor is
            // exactly 1.
            var scalePixel = 1.0f + safeAreaOffset / backSpite.height.value;
            background = new TexturedRect().SetSprite(backSpite * scalePixel, SpriteSetMode.textureAndSize)
                .Style("z-index:1;left:0px;bottom:0.0sh;width:100%;center:0px;")
                .AppendToRoot().SetName("back_0")
                .SetOuter(true)
                as TexturedRect;

            Material material = background.GetMaterial();
            // On narrow screens (aspect below 1.4) the loop strip spans the full width. On wider
            // ones it matches the holder's 1.28sh and gets end caps attached just outside its left
            // and right edges, which reuse its material.
            if(LanteTra.UI.GUI.aspectRation < 1.4f)
                background.width = new Percent(100);
            else {
                background.width = new ScreenHeight(1.28f);
                new TexturedRect(material).SetSprite(toolkit.atlasGarage["botbar.left"] * scalePixel, SpriteSetMode.textureAndSize)
                    .Style("z-index:0;right:100%;bottom:0px;")
                    .AppendTo(background).SetName("back_left").SetOuter(true);
                new TexturedRect(material).SetSprite(toolkit.atlasGarage["botbar.right"] * scalePixel, SpriteSetMode.textureAndSize)
                    .Style("z-index:0;left:100%;bottom:0px;")
                    .AppendTo(background).SetName("back_right").SetOuter(true);
            }
        }

        public void EnableAvailableButton()
        {
            bool character = GameProgress.GetFlag(ProgressFlag.partition_available_character);
            bool upgrade = GameProgress.GetFlag(ProgressFlag.partition_available_upgrade);
            bool car = GameProgress.GetFlag(ProgressFlag.partition_available_cars) || true;
            bool online = GameProgress.GetFlag(ProgressFlag.partition_available_online);
            bool storage = GameProgress.GetFlag(ProgressFlag.partition_available_storage) || true;
            bool shop = GameProgress.GetFlag(ProgressFlag.partition_available_storage) || true;
            bool availableRace = GameProgress.GetFlag(ProgressFlag.partition_available_race);

            EnableButtons(character, upgrade, car, online, storage, shop, availableRace);
        }
        /// <summary>
        /// Every parameter defaults to false, so any button left out of a call is disabled.
        /// </summary>
        public void EnableButtons(bool pers = false, bool upgrades = false, bool cars = false, bool online = false, bool storage = false, bool shop = false, bool race = false)
        {
            buttonCharacter.SetEnabled(pers);
            buttonUpgrade.SetEnabled(upgrades);
            buttonCars.SetEnabled(cars);
            buttonOnline.SetEnabled(online);
            buttonStorage.SetEnabled(storage);
            buttonShop.SetEnabled(shop);
            buttonRace.SetEnabled(race);
        }
        /// <summary>
        /// Only these four buttons can be forced. A false argument leaves that button as it is
        /// rather than clearing it.
        /// </summary>
        public void ForseSing(bool character = false, bool upgades = false, bool storage = false, bool shop = false)
        {
            if(character)
                buttonCharacter.ForceSign();
            if(upgades)
                buttonUpgrade.ForceSign();
            if(storage)
                buttonStorage.ForceSign();
            if(shop)
                buttonShop.ForceSign();
        }

        /// <summary>
        /// Background and buttons start together, but onComplited is tied to the background's 0.4 s
        /// slide, not to the end of the button sequence.
        /// </summary>
        public void Deactivation(System.Action onComplited)
        {
            DeactivateBackground(onComplited);
            DeactivateButtons();
        }

        void DeactivateButtons()
        {
            // Input is cut before the buttons move, so a tap during the slide-out is not handled.
            buttonsHolder.IgnoreEvents(true);
            ActionSequence sequence = new ActionSequence(5, true);
            for(int i = 0; i < buttons.Length; i++) {
                // The index is copied because the lambdas run later. Without the copy they would
                // all see the loop variable's final value, 7, and index past the array.
                int j = i;
                sequence.Add(0.07f, () => {
                    buttons[j].SlideDown();
                });
            }
            sequence.Add(0.3f, ()=> {
                // The hide step checks toolkit.activated, so if the menu was reactivated before
                // the sequence ends, the holder stays visible.
                if (toolkit.activated == false)
                {
                    buttonsHolder.Hide();
                }
            });
        }

        void DeactivateBackground(System.Action onComplited)
        {            
            // Slides the strip down by 0.182, the holder's height, plus the inset, so it leaves
            // the screen fully. Then it hides the strip and reports completion.
            background.Animate(0.4f, () => {
                background.Hide();
                onComplited();
            }, new Bottom(-0.182f - safeAreaOffset));
        }

        /// <summary>
        /// Mirrors Deactivation, except that onComplited waits for the last button step rather than
        /// for the background.
        /// </summary>
        internal void Activate(System.Action onComplited)
        {
            ActivateBackground();
            ActivateButtons(onComplited);
        }

        void ActivateBackground()
        {
            background.Show();
            background.Animate(0.2f, new Bottom(-0f));
        }

        void ActivateButtons(System.Action onComplited)
        {
            buttonsHolder.Show();
            buttonsHolder.IgnoreEvents(false);
            ActionSequence sequence = new ActionSequence(5, true);
            for(int i = 0; i < buttons.Length; i++) {
                int j = i;
                sequence.Add(0.07f, () => {
                    buttons[j].SlideUp();
                });
            }
            // Queued after all seven button steps, so the callback follows the last slide-up.
            sequence.Add(0.3f, onComplited);
        }
    }
}
