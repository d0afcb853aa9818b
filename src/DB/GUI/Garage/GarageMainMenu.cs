/*
 * Main garage menu toolkit. It builds a bottom bar of seven navigation buttons over a background
 * strip, plus side icons (free chest, quests, roulette, photo, and a premium icon for simple
 * accounts) and a cross-promo banner. The constructor registers the instance in current and loads
 * the shared and garage atlases before creating anything. That order matters because each button
 * reads the atlases, label materials and bottomButtonsHolder from this menu. Activation and
 * Deactivation slide the bar and buttons in and out, enable or disable the side icons and raise
 * onMenuToggle, which buttons such as CharacterButton use to refresh their badges.
 */
using DB.GUI.Garage.Cars;
using DB.GUI.Garage.BottomBar;
using DB.Global;
using DB.HUD;
using DB.Progress;
using DB.Progress.CrossPromo;
using DB.Events;
using DB.Environments;
using DB.GUI.Garage.Quests;
using DB.GUI.Garage.Fast;
using DB.GUI.Notifications;
using DB.GUI.Roulette;
using DB.GUI.NewIcons;
using DB.Chest;
using DB;
using LanteTra.UI;
using LanteTra;
using DB.GUI.CrossPromo;
using DB.GUI.PremiumShop.Season;
using DB.GUI.Premium;
using DB.GUI.PurchaseWindow;
using DB.GUI.Controllers;
using DB.Initialize;
using LanteTra.UI.Font;
// using DB.Prefs; (no such namespace in this version)
using UnityEngine;
using Packer = LanteTra.UI.Font.Packer;
using OwnerGarage = DB.GUI.Controllers.OwnerGarage;

namespace DB.GUI.Garage
{
    public class GarageMainMenu : Toolkit
    {
        /// <summary>
        /// Points at the most recently constructed menu; assigned in the constructor.
        /// </summary>
        public static GarageMainMenu current;

        public readonly OwnerGarage garageGui;
        SeasonBanner seasonBanner;
        CrossPromoBanner crossPromoBanner;

        public Atlas atlasShared;
        public Atlas atlasGarage;

        TexturedRect bottomBarHolder;
        public LanteTra.UI.Rect bottomButtonsHolder;
        /// <summary>
        /// Holds the seven buttons in creation order; the activation and deactivation sequences
        /// walk this array.
        /// </summary>
        BottomBarButton[] buttons;


        CharacterButton buttonCharacter;
        UpgradeButton buttonUpgrade;
        CarsButton buttonCars;
        OnlineButton buttonOnline;
        StorageButton buttonStorage;
        ShopButton buttonShop;
        RaceButton buttonRace;


        ShortcutHolder questHolder;
        FreeChest freeChestHolder;
        RouletteIcon rouletteIcon;
        PremiumActivateIcon premiumIconHolder;
        PhotoIcon phptpIcon;

        public GarageMainMenu(OwnerGarage garageGui)
        {
            this.garageGui = garageGui;

            current = this;
            // BaseInit must run before CreateBottomBar, because button constructors look up
            // sprites in atlasGarage and badges in atlasShared.
            BaseInit();

            CreateBottomBar();
            CreateSideIcons();

            CheckSeasonBanner();
            CheckCrossPromoBanner();
        }

        void CheckSeasonBanner()
        {
        }

        void CheckCrossPromoBanner()
        {
            crossPromoBanner = new CrossPromoBanner(garageGui, this).AppendTo(container).Hide() as CrossPromoBanner;

            CrossPromoActivationCheck();
        }

        void CrossPromoActivationCheck()
        {
            // The banner stays hidden once all five cross-promo ids are collected.
            if (CrosspromoData.IsCollected("com.pelvera.CatRatGo") && CrosspromoData.IsCollected("com.privito.gm") && CrosspromoData.IsCollected("com.privito.circle") && CrosspromoData.IsCollected("com.privito.mentors") && CrosspromoData.IsCollected("com.privito.miningGunz"))
                return;
            // The banner also requires the upgrade partition to be unlocked; this check only ever
            // shows it, and Deactivation is what hides it.
            if (!GameProgress.GetFlag(ProgressFlag.partition_available_upgrade))
                return;
            crossPromoBanner.Show();
        }

        void BaseInit()
        {
            atlasShared = Atlas.Get("shared");
            atlasGarage = Atlas.Get("garage");
        }

        void CreateBottomBar()
        {
            CreateBottomButtons();
            CreateBottomBarBG();

            EnableAvailableButton();
        }

        void CreateBottomBarBG()
        {
            var sprite = atlasGarage["botbar.loop"];
            bottomBarHolder = new TexturedRect()
                .SetSprite(sprite)
                .Style("z-index:1;left:0px;bottom:0.0sh;width:100%;center:0px;")
                .AppendToRoot()
                .SetName("back_0")
                .SetOuter(true) as TexturedRect;
            // The loop's material is reused for both end caps, so all three pieces render with the
            // same material.
            var material = bottomBarHolder.GetMaterial();

            // Screens whose aspect value is under 1.4 keep the loop at full width with no caps;
            // for example, 4:3 is about 1.33 and returns here, while 16:9 is about 1.78 and gets
            // the strip with caps.
            if (LanteTra.UI.GUI.aspectRation < 1.4f)
            {
                bottomBarHolder.width = new Percent(100);
                return;
            }

            // 1.28sh equals the width of bottomButtonsHolder, so the strip lines up under the
            // buttons, and the caps attach just outside it through right:100% and left:100%.
            bottomBarHolder.width = new ScreenHeight(1.28f);
            new TexturedRect(material)
                .SetSprite(atlasGarage["botbar.left"])
                .Style("z-index:0;right:100%;bottom:0px;")
                .AppendTo(bottomBarHolder)
                .SetName("back_left")
                .SetOuter(true);
            new TexturedRect(material)
                .SetSprite(atlasGarage["botbar.right"])
                .Style("z-index:0;left:100%;bottom:0px;")
                .AppendTo(bottomBarHolder)
                .SetName("back_right")
                .SetOuter(true);
        }

        void CreateBottomButtons()
        {
            // The materials are created first because every BottomBarButton constructor assigns
            // availableLabel to its caption.
            CreateButtonMaterials();
            bottomButtonsHolder = new LanteTra.UI.Rect()
                .SetName("bottomBarHolder")
                .Style("bottom:0sh;center:0px;width:1.28sh;height:0.182sh;")
                .AppendToRoot() as LanteTra.UI.Rect;

            // The index order here is the order in which the buttons slide in and out.
            buttons = new BottomBarButton[7];
            buttons[0] = buttonCharacter = new CharacterButton(this);
            buttons[1] = buttonUpgrade = new UpgradeButton(this);
            buttons[2] = buttonCars = new CarsButton(this);
            buttons[3] = buttonOnline = new OnlineButton(this);
            buttons[4] = buttonStorage = new StorageButton(this);
            buttons[5] = buttonShop = new ShopButton(this);
            buttons[6] = buttonRace = new RaceButton(this);
        }

        public Material availableLabel
        {
            get; private set;
        }

        public Material unavailableLabel
        {
            get; private set;
        }

        /// <summary>
        /// Builds two SDF label materials over the glyph atlas that differ only in _Color: white
        /// for available buttons and half grey for unavailable ones. SetEnabled swaps between them,
        /// and both share the same keyword list.
        /// </summary>
        public void CreateButtonMaterials()
        {
            string[] keywords = new string[]{
                                    "SGUI_CORRECTION_SATURATION_OFF",
                                    "SGUI_MESH_COLOR_OFF",
                                    "SGUI_CLIP_NONE",
                                    "SGUI_TINT_MULTIPLAY",
                                    "SGUI_VETREX_PROCESS_NONE",
                                    "SGUI_STENCIL_OFF"};

            availableLabel = new Material(Label.sdfShaderNormal);
            var material = availableLabel;
            material.SetTexture("_MainTex", Packer.GlyphPacker.texture);
            material.SetFloat("_Smooth", 0.06f);
            material.SetFloat("_Threshold", 0.5f);
            material.SetColor("_Color", new Color(1, 1, 1, 1f));
            material.SetFloat("_BotCrop", 2000);
            material.SetFloat("_TopCrop", 0);
            material.SetFloat("_LeftCrop", 0);
            material.SetFloat("_RightCrop", 4000);
            material.SetVector("_uvOffset", new Vector4(0, 0, 1, 1));

            material.shaderKeywords = keywords;

            unavailableLabel = new Material(Label.sdfShaderNormal);
            material = unavailableLabel;
            material.SetTexture("_MainTex", Packer.GlyphPacker.texture);
            material.SetFloat("_Smooth", 0.06f);
            material.SetFloat("_Threshold", 0.5f);
            material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 1f));
            material.SetFloat("_BotCrop", 2000);
            material.SetFloat("_TopCrop", 0);
            material.SetFloat("_LeftCrop", 0);
            material.SetFloat("_RightCrop", 4000);
            material.SetVector("_uvOffset", new Vector4(0, 0, 1, 1));
            material.shaderKeywords = keywords;
        }

        void CreateSideIcons()
        {
            freeChestHolder = new FreeChest();
            questHolder = new ShortcutHolder();
            rouletteIcon = new RouletteIcon(garageGui);

            phptpIcon = new PhotoIcon();

            // The premium icon exists only for simple accounts, so premiumIconHolder can be null
            // and is checked before each use.
            if (PlayerState.accauntType == AccauntType.simple)
                premiumIconHolder = new PremiumActivateIcon(garageGui);
        }

        /// <summary>
        /// Forces the badge on the chosen buttons; a button without a badge ignores the request,
        /// and cars, online and race have no parameter here.
        /// </summary>
        public void ForseSing(bool character = false, bool upgades = false,
                              bool storage = false, bool shop = false)
        {
            if (character)
                buttonCharacter.ForceSign();
            if (upgades)
                buttonUpgrade.ForceSign();
            if (storage)
                buttonStorage.ForceSign();
            if (shop)
                buttonShop.ForceSign();
        }

        public void EnableButtons(bool pers = false, bool upgrades = false, bool cars = false, bool online = false, bool storage = false, bool shop = false, bool race = false)
        {
            Debug.LogWarning("## Enablad Buttons!" + pers + " " + upgrades + " " + cars + " " + online + " " + storage + " " + shop + " " + race + " ");
            buttonCharacter.SetEnabled(pers);
            buttonUpgrade.SetEnabled(upgrades);
            buttonCars.SetEnabled(cars);
            buttonOnline.SetEnabled(online);
            buttonStorage.SetEnabled(storage);
            buttonShop.SetEnabled(shop);
            buttonRace.SetEnabled(race);

        }

        public void EnableAvailableButton()
        {
            var character = GameProgress.GetFlag(ProgressFlag.partition_available_character);
            var upgrades = GameProgress.GetFlag(ProgressFlag.partition_available_upgrade);
            // The cars, storage and shop values come out true whatever their flags hold, so those
            // three buttons always start enabled.
            var cars = GameProgress.GetFlag(ProgressFlag.partition_available_cars) || true;
            var online = GameProgress.GetFlag(ProgressFlag.partition_available_online);
            var storage = GameProgress.GetFlag(ProgressFlag.partition_available_storage) || true;
            var shop = GameProgress.GetFlag(ProgressFlag.partition_available_storage) || true;
            var race = GameProgress.GetFlag(ProgressFlag.partition_available_race);
            EnableButtons(character, upgrades, cars, online, storage, shop, race);
        }

        public override bool StopRendering()
        {
            return false;
        }

        /// <summary>
        /// Starts the bar slide-out, which calls onComplited when it ends, and the staggered button
        /// slide-out, then disables the side icons and hides the banner.
        /// </summary>
        public override void Deactivation(System.Action onComplited)
        {
            DeactivateBottomBar(onComplited);
            DeactivateBottomBarButtons();

            questHolder.Disable();
            freeChestHolder.Disable();
            rouletteIcon.Disable();
            phptpIcon.Disable();

            if (premiumIconHolder != null)
            {
                premiumIconHolder.Disable();
            }
            if (crossPromoBanner != null)
            {
                crossPromoBanner.Hide();
            }

            base.Deactivation(onComplited);
        }

        void DeactivateBottomBar(System.Action onComplited)
        {
            // 0.182sh matches the button holder's height; the bar hides and reports completion
            // only after this 0.4 s slide.
            bottomBarHolder.Animate(0.4f,
                () =>
                {
                    bottomBarHolder.Hide();
                    onComplited();
                },
                new LanteTra.UI.Animations.Bottom(-0.182f));
        }

        void DeactivateBottomBarButtons()
        {
            // Input is blocked at once, so no button can be tapped during the slide-out.
            bottomButtonsHolder.IgnoreEvents(true);

            var sequence = new ActionSequence(5, true);
            for (int i = 0; i < buttons.Length; i++)
            {
                var button = buttons[i];
                sequence.Add(0.07f, () => button.SlideDown());
            }

            sequence.Add(0.3f, () =>
            {
                // If the menu was activated again before this step runs, the holder stays visible
                // so the new slide-in is not cut off.
                if (!activated)
                    bottomButtonsHolder.Hide();
            });

            // Listeners are told immediately, before the slide-out finishes.
            if (onMenuToggle != null)
                onMenuToggle(this, false);
        }

        /// <summary>
        /// Raised with true on Activation and with false when the bottom buttons deactivate;
        /// CharacterButton uses it to show or hide its badge.
        /// </summary>
        public event System.Action<GarageMainMenu, bool> onMenuToggle;

        public override void Activation(System.Action onComplited)
        {
            // The base activation runs first; onComplited is passed on as the last step of the
            // button sequence, after all seven SlideUp steps.
            base.Activation(onComplited);

            ActivateBottomBar();
            ActivateBottomBarButtons(onComplited);

            questHolder.Enable();
            freeChestHolder.Enable();
            rouletteIcon.Enable();
            phptpIcon.Enable();

            if (premiumIconHolder != null)
            {
                premiumIconHolder.Enable();
            }
            // The banner is re-evaluated on each activation, since Deactivation hid it.
            CrossPromoActivationCheck();
            if (onMenuToggle != null)
                onMenuToggle(this, true);
        }

        void ActivateBottomBar()
        {
            bottomBarHolder.Show();
            // Returns the bar to bottom 0 in 0.2 s, faster than the 0.4 s slide-out.
            bottomBarHolder.Animate(0.2f, new LanteTra.UI.Animations.Bottom(-0));
        }

        void ActivateBottomBarButtons(System.Action onComplited)
        {
            bottomButtonsHolder.Show();
            // Input is restored before the slide-in begins.
            bottomButtonsHolder.IgnoreEvents(false);

            var sequence = new ActionSequence(5, true);
            for (int i = 0; i < buttons.Length; i++)
            {
                var button = buttons[i];
                sequence.Add(0.07f, () => button.SlideUp());
            }

            sequence.Add(0.3f, onComplited);
        }
    }
}
