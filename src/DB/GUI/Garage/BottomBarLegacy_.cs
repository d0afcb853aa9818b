/*
 * Builds and runs the garage's bottom navigation bar: seven icon buttons with captions, small
 * badge sprites on some buttons, and a hint bubble above the shop button. The constructor builds
 * every element once and stores itself in the static current field. It sets each button's enabled
 * state from progress flags and subscribes to game events that recheck the badges. Activation and
 * Deactivation slide the background and buttons in and out with staggered sequences, restore or
 * fade the badges and bubble, and switch the chest, quest, roulette and optional premium icons on
 * or off. Hover feedback, click actions and the click sound come from the nested icon behaviour
 * attached to each button.
 */
using UnityEngine;
using DB.GUI.Garage.Storage;
using DB.GUI.Garage.Quests;
using LanteTra;
using LanteTra.UI;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Garage
{
    /// <summary>
    /// Bottom bar shown and hidden as a toolkit through Activation and Deactivation. Button order
    /// is fixed by index: 0 character, 1 upgrade, 2 cars, 3 dealer, 4 storage, 5 shop, 6 race.
    /// </summary>
    public class BottomBarLegacy_ : Toolkit
    {
        /// <summary>
        /// Background strip, kept apart from the button holder so its width can follow the screen
        /// aspect ratio and it can slide on its own timing.
        /// </summary>
        Rect backgorund;
        Rect holder;
        /// <summary>
        /// buttons and labels share the same index order, so index i in one array is the caption of
        /// index i in the other; EnableButtons depends on this pairing.
        /// </summary>
        Element[] buttons;
        Label[] labels;
        /// <summary>
        /// Assigned in the constructor, so it refers to the most recently built bar.
        /// </summary>
        public static BottomBarLegacy_ current;
        /// <summary>
        /// Two shared caption materials. EnableButtons swaps labels between them rather than
        /// recolouring each label, so any change to one of these materials affects every label
        /// currently using it.
        /// </summary>
        Material availableLabel;
        Material unavailableLabel;

        /// <summary>
        /// Helper icons that are enabled in Activation and disabled in Deactivation together with
        /// the bar.
        /// </summary>
        FreeChest freeChestHolder;
        /// <summary>
        /// Left null unless the account type matches in the constructor, so every use is
        /// null-checked.
        /// </summary>
        Premium.PremiumActivateIcon premiumIconHolder;
        ShortcutHolder questHolder;
        Roulette.RouletteIcon rouletteIcon;

        /// <summary>
        /// Badge sprites attached to individual buttons; they are created hidden and are shown or
        /// hidden by the Check methods.
        /// </summary>
        TexturedRect signCharacter;
        TexturedRect signUpgrade;
        TexturedRect signStorage;
        TexturedRect signShop;
        TexturedRect signDealer;

        /// <summary>
        /// Hint panel above the shop button, built by CreateOfferBuble and hidden when the shop is
        /// opened.
        /// </summary>
        Element newOffersBuble;

        Atlas atlasShared;
        Atlas atlasGarage;
        GUI.Controllers.OwnerGarage garageGui;

        /// <summary>
        /// Construction order matters: the buttons must exist before CreateOfferBuble and the
        /// badges attach to them, and the labels and their materials must exist before
        /// EnableAvailableButton swaps their materials.
        /// </summary>
        public BottomBarLegacy_(GUI.Controllers.OwnerGarage garageGui)
        {
            current = this;
            this.garageGui = garageGui;

            this.freeChestHolder = new FreeChest();
            this.questHolder = new ShortcutHolder();
            this.rouletteIcon = new Roulette.RouletteIcon(this.garageGui);

            // Only this account type gets a premium activation icon; for every other type the
            // field stays null.
            if (DB.Progress.PlayerState.accauntType == DB.Data.Cache.AccauntType.commpon)
                this.premiumIconHolder = new Premium.PremiumActivateIcon(this.garageGui);

            holder = new Rect().SetName("bottomBarHolder").Style("bottom:0sh;center:0px;width:1.28sh;height:0.182sh;").AppendToRoot() as Rect;

            // Holder for the buttons and labels, anchored bottom-centre and sized 1.28 by 0.182
            // screen heights; the background rect below uses the same box.
            holder = new Rect().SetName("bottomBarHolder").Style("bottom:0sh;center:0px;width:1.28sh;height:0.182sh;").AppendToRoot() as Rect;
            this.backgorund = new Rect().SetName("bottomBarBack").Style("bottom:0sh;center:0px;width:1.28sh;height:0.182sh;").AppendToRoot() as Rect;

            atlasShared = Atlas.Get("shared");
            atlasGarage = Atlas.Get("garage");

            // The repeating middle sprite spans the whole background width, and its material is
            // kept so the edge caps can be built on it.
            AtlasSprite backSpr = atlasGarage["botbar.loop"];
            Material backGRenerator = new TexturedRect().SetSprite(backSpr, SpriteSetMode.textureAndSize).Style("z-index:1;left:0px;bottom:0.0sh;width:100%;").AppendTo(this.backgorund).SetName("back_0").SetOuter(true).GetMaterial();
            
            // Narrow screens (aspect ratio below 1.4, e.g. 4:3 ≈ 1.33) stretch the background
            // across the full width with no caps. Wider screens (e.g. 16:9 ≈ 1.78) keep it at 1.28
            // screen heights and add left and right caps placed just outside its edges through
            // right:100% and left:100%.
            if (LanteTra.UI.GUI.aspectRation < 1.4f)
            {
                this.backgorund.width = new Percent(100);
            }
            else
            {                
                this.backgorund.width = new ScreenHeight(1.28f);
                new TexturedRect(backGRenerator).SetSprite(atlasGarage["botbar.left"], SpriteSetMode.textureAndSize).Style("z-index:0;right:100%;bottom:0px;").AppendTo(this.backgorund).SetName("back_left").SetOuter(true);
                new TexturedRect(backGRenerator).SetSprite(atlasGarage["botbar.right"], SpriteSetMode.textureAndSize).Style("z-index:0;left:100%;bottom:0px;").AppendTo(this.backgorund).SetName("back_right").SetOuter(true);
            }

            // All seven buttons sit at bottom 0.046 screen heights, the same value Activation
            // animates them back to; only their left offsets differ, running from 0.0157 to 1.1
            // screen heights.
            this.buttons = new Element[7];
            buttons[0] = new TexturedRect().SetSprite(atlasGarage["bottom.icon.character"], SpriteSetMode.textureAndSize).Style("z-index:5;left:0.0157sh;bottom:0.0460sh;")
                .AppendTo(this.holder)
                .SetName("char")
                .AddBehaviour<BottomBarLegacy_.BottomBar_Icons>(()=> 
                {
                    // Toolkit-switching buttons act only when the garage controller allows a
                    // toolkit change. The dealer and race buttons push a whole environment instead
                    // and skip this check.
                    if (garageGui.allowToolkitChange)
                        garageGui.PushToolkit(new Menu_Character(garageGui.environment)); 
                });

            buttons[1] = new TexturedRect().SetSprite(atlasGarage["bottom.icon.upgrade"], SpriteSetMode.textureAndSize).Style("z-index:5;left:0.1736sh;bottom:0.0460sh;")
                .AppendTo(this.holder)
                .SetName("upgrade")
                .AddBehaviour<BottomBarLegacy_.BottomBar_Icons>(() => 
                {
                    if (garageGui.allowToolkitChange)
                        garageGui.PushToolkit(new Menu_Car(garageGui.environment));
                });

            buttons[2] = new TexturedRect().SetSprite(atlasGarage["bottom.icon.cars"], SpriteSetMode.textureAndSize).Style("z-index:5;left:0.3710sh;bottom:0.0460sh;")
                .AppendTo(this.holder)
                .SetName("cars")
                .AddBehaviour<BottomBarLegacy_.BottomBar_Icons>(() =>
                {
                  if (garageGui.allowToolkitChange)
                        garageGui.PushToolkit(new Cars.CarsTool());
                });

            buttons[3] = new TexturedRect().SetSprite(atlasGarage["bottom.icon.online"], SpriteSetMode.textureAndSize).Style("z-index:5;left:0.5644sh;bottom:0.0460sh;")
                .AppendTo(this.holder)
                .SetName("dealer")
                .AddBehaviour<BottomBarLegacy_.BottomBar_Icons>(() => 
                {
                    Environment.PushEnvironment(new Environments.Autosalon());
                });

            buttons[4] = new TexturedRect().SetSprite(atlasGarage["bottom.icon.storage"], SpriteSetMode.textureAndSize).Style("z-index:5;left:0.745sh;bottom:0.0460sh;")
                .AppendTo(this.holder)
                .SetName("storage")
                .AddBehaviour<BottomBarLegacy_.BottomBar_Icons>(()=> 
                {
                  if (garageGui.allowToolkitChange)
                        garageGui.PushToolkit(new StorageTB(garageGui.environment));
                });

            buttons[5] = new TexturedRect().SetSprite(atlasGarage["bottom.icon.shop"], SpriteSetMode.textureAndSize).Style("z-index:5;left:0.93sh;bottom:0.0460sh;")
                .AppendTo(this.holder)
                .SetName("shop")
                .AddBehaviour<BottomBarLegacy_.BottomBar_Icons>(()=> 
                {
                    // Opening the shop also hides the new-offers bubble, because it points at this
                    // button.
                    PremiumShop.Shop.OpenShop(PremiumShop.ShopPartition.auto);
                    newOffersBuble.Hide();
                });
            buttons[6] = new TexturedRect().SetSprite(atlasGarage["bottom.icon.race"], SpriteSetMode.textureAndSize).Style("z-index:5;left:1.1sh;bottom:0.0460sh;")
                .AppendTo(this.holder)
                .SetName("race")
                .AddBehaviour<BottomBarLegacy_.BottomBar_Icons>(()=> 
                {
                    Environment.PushEnvironment(new Environments.MapViewNew());
                });

            // Needs buttons[5] to exist, because the bubble is appended to the shop button.
            CreateOfferBuble();

            // Each badge is a child of its button, so it follows the button's slide animations.
            // The dealer badge sits on the top-left corner and the others on the top-right. The
            // cars and race buttons get no badge.
            signCharacter = new TexturedRect().SetSprite(atlasShared["upgrade.small"], SpriteSetMode.textureAndSize).Style("right:-0.005sh;top:-0.005sh;").AppendTo(buttons[0]).SetOuter(true).Hide() as TexturedRect;
            signUpgrade = new TexturedRect().SetSprite(atlasShared["upgrade.small"], SpriteSetMode.textureAndSize).Style("right:-0.005sh;top:-0.005sh;").AppendTo(buttons[1]).SetOuter(true).Hide() as TexturedRect;
            signDealer = new TexturedRect().SetSprite(atlasGarage["bottom.sign.sale"], SpriteSetMode.textureAndSize).Style("left:-0.005sh;top:-0.005sh;").AppendTo(buttons[3]).SetOuter(true).Hide() as TexturedRect;
            signStorage = new TexturedRect().SetSprite(atlasShared["upgrade.small"], SpriteSetMode.textureAndSize).Style("right:-0.005sh;top:-0.005sh;").AppendTo(buttons[4]).SetOuter(true).Hide() as TexturedRect;
            signShop = new TexturedRect().SetSprite(atlasShared["upgrade.small"], SpriteSetMode.textureAndSize).Style("right:-0.005sh;top:-0.005sh;").AppendTo(buttons[5]).SetOuter(true).Hide() as TexturedRect;

            LanteTra.UI.Font.Font font = LanteTra.UI.Font.Font.Get();

            // Both caption materials use the same glyph texture, SDF settings and crop values;
            // they differ only in colour, full white for available and half-grey for unavailable.
            availableLabel = new Material(Label.sdfShaderNormal);
            availableLabel.SetTexture("_MainTex", LanteTra.UI.Font.Packer.GlyphPacker.texture);
            availableLabel.SetFloat("_Smooth", 0.06f);
            availableLabel.SetFloat("_Threshold", 0.5f);
            availableLabel.SetColor("_Color", new Color(1, 1, 1, 1));
            availableLabel.SetFloat("_BotCrop", 2000);
            availableLabel.SetFloat("_TopCrop", 0);
            availableLabel.SetFloat("_LeftCrop", 0);
            availableLabel.SetFloat("_RightCrop", 4000);

            // One keyword set is assigned to both materials. Assigning shaderKeywords replaces the
            // whole keyword list on each material.
            string[] newKeyWords = new string[]
            {
                    "SGUI_CORRECTION_SATURATION_OFF",
                    "SGUI_MESH_COLOR_OFF",

                    "SGUI_CLIP_NONE",
                    "SGUI_TINT_MULTIPLAY",
                    "SGUI_VETREX_PROCESS_NONE",
                    "SGUI_STENCIL_OFF",
            };

            availableLabel.shaderKeywords = newKeyWords;

            unavailableLabel = new Material(Label.sdfShaderNormal);
            unavailableLabel.SetTexture("_MainTex", LanteTra.UI.Font.Packer.GlyphPacker.texture);
            unavailableLabel.SetFloat("_Smooth", 0.06f);
            unavailableLabel.SetFloat("_Threshold", 0.5f);
            unavailableLabel.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 1f));
            unavailableLabel.SetFloat("_BotCrop", 2000);
            unavailableLabel.SetFloat("_TopCrop", 0);
            unavailableLabel.SetFloat("_LeftCrop", 0);
            unavailableLabel.SetFloat("_RightCrop", 4000);
            unavailableLabel.shaderKeywords = newKeyWords;

            // Each caption is 0.171 screen heights wide with centred text and is offset so it sits
            // under its icon. Every caption starts on the available material;
            // EnableAvailableButton switches some of them at the end of the constructor.
            this.labels = new Label[7];
            labels[0] = new Label(font, new Unit(0.029f, SUnit.screenHeight), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top, availableLabel).SetLineHeight(1f).SDF_SetThreshold(0.21f, 0.48f).SetText(Localization.GetString("bottomBar.lables.character"), false).Style("width:0.1710sh;height:0.0315sh;bottom:0.0180sh;left:-0.0095sh;z-index:10;").AppendTo(this.holder) as Label;
            labels[1] = new Label(font, new Unit(0.029f, SUnit.screenHeight), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top, availableLabel).SetLineHeight(1f).SDF_SetThreshold(0.21f, 0.48f).SetText(Localization.GetString("bottomBar.lables.upgrade"), false).Style("width:0.1710sh;height:0.0315sh;bottom:0.0180sh;left:0.1640sh;z-index:10;").AppendTo(this.holder) as Label;
            labels[2] = new Label(font, new Unit(0.029f, SUnit.screenHeight), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top, availableLabel).SetLineHeight(1f).SDF_SetThreshold(0.21f, 0.48f).SetText(Localization.GetString("bottomBar.lables.cars"), false).Style("width:0.1710sh;height:0.0315sh;bottom:0.0180sh;left:0.358sh;z-index:10;").AppendTo(this.holder) as Label;
            labels[3] = new Label(font, new Unit(0.029f, SUnit.screenHeight), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top, availableLabel).SetLineHeight(1f).SDF_SetThreshold(0.21f, 0.48f).SetText(Localization.GetString("bottomBar.lables.dealer"), false).Style("width:0.1710sh;height:0.0315sh;bottom:0.0180sh;left:0.541sh;z-index:10;").AppendTo(this.holder) as Label;
            labels[4] = new Label(font, new Unit(0.029f, SUnit.screenHeight), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top, availableLabel).SetLineHeight(1f).SDF_SetThreshold(0.21f, 0.48f).SetText(Localization.GetString("bottomBar.lables.storage"), false).Style("width:0.1710sh;height:0.0315sh;bottom:0.0180sh;left:0.727sh;z-index:10;").AppendTo(this.holder) as Label;
            labels[5] = new Label(font, new Unit(0.029f, SUnit.screenHeight), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top, availableLabel).SetLineHeight(1f).SDF_SetThreshold(0.21f, 0.48f).SetText(Localization.GetString("bottomBar.lables.shop"), false).Style("width:0.1710sh;height:0.0315sh;bottom:0.0180sh;left:0.907sh;z-index:10;").AppendTo(this.holder) as Label;
            labels[6] = new Label(font, new Unit(0.029f, SUnit.screenHeight), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top, availableLabel).SetLineHeight(1f).SDF_SetThreshold(0.21f, 0.48f).SetText(Localization.GetString("bottomBar.lables.race"), false).Style("width:0.1710sh;height:0.0315sh;bottom:0.0180sh;left:1.095sh;z-index:10;").AppendTo(this.holder) as Label;

            // Sets the badges' first state right away, since each event below only rechecks one
            // badge.
            CheckSigns();

            // Applies progress flags to the buttons and captions, then decides whether the offers
            // bubble should appear.
            EnableAvailableButton();
            CheckSpecialOffers();

            // Each badge is rechecked by the event that concerns it. The shop action start also
            // reconsiders the offers bubble. The dealer badge has no event here and is refreshed
            // only through CheckSigns.
            Events.Manager.onCharacterPerkPointsChanged += e => CheckCharacterSign();
            Events.Manager.onCarAvailableTuningChanged += e => CheckUpgradeSign();
            Events.Manager.onProgressChanged += Manager_onProgressChanged;
            Events.Manager.onChest_AddedToStorage += e => CheckStorageSign();
            Events.Manager.onChest_Opened += e => CheckStorageSign();
            Events.Manager.onShopActionStarted += e => {
                CheckShopSign();
                CheckSpecialOffers();
            };
            // On shop action removal the shop badge check is deferred through ExecuteBeforeUpdate
            // instead of running inside the event dispatch.
            Events.Manager.onShopActionRemoved += e => LanteTra.Application.ExecuteBeforeUpdate(()=>CheckShopSign());
        }

        /// <summary>
        /// Builds a hint panel above the shop button with an arrow below it and a localized line of
        /// text, sizes the panel from the measured text plus padding, and leaves it hidden. The
        /// panel ignores events so it does not block touches.
        /// </summary>
        private void CreateOfferBuble()
        {
            Element rootBuble = new Panel(new ScreenHeight(0.0118f))
                .SetSprite(atlasShared["hints.background"], new Unit(9f))
                .Style("center:0px;top:-0.11sh;")
                .IgnoreEvents(true)
                .AppendTo(buttons[5])
                .SetOuter(garageGui.rootNode);

            Element arrowToBuble = new TexturedRect()
                .SetSprite(atlasShared["hints.arrow"], SpriteSetMode.textureAndSize)
                .Style("center:0px;bottom:-0.049sh;")
                .AppendTo(rootBuble)
                .SetOuter(garageGui.rootNode);

            // Autosize is off and the text area is fixed at 0.7 by 0.06 screen heights, so the
            // measured size below stays within that area.
            Label bubleText = new Label(new ScreenHeight(0.037f), LanteTra.UI.Font.TextAlign.left, LanteTra.UI.Font.TextVAlign.top)
                .SetAutosize(false, false)
                .SetTextAreaSize(new Vector2(0.7f, 0.06f) * LanteTra.UI.GUI.screenHeight)
                .SetText(Localization.GetString("actions.window.preview"))
                .Style("width:10px;height:10px;top:0.008sh;left:0.015sh;")
                .AppendTo(rootBuble) as Label;

            // The padding is 0.025 screen heights on each axis. For example, with a screen height
            // of 1000 and measured text of 400 by 37, the panel becomes 425 by 62.
            Vector2 bubleSize = bubleText.fontParams.calculatedSize;
            bubleSize.y += LanteTra.UI.GUI.screenHeight * 0.025f;
            bubleSize.x += LanteTra.UI.GUI.screenHeight * 0.025f;
            rootBuble.width = new Unit(bubleSize.x);
            rootBuble.height = new Unit(bubleSize.y);

            this.newOffersBuble = rootBuble.Hide();
        }

        /// <summary>
        /// Of all progress changes, only the online-partition flag reruns EnableAvailableButton
        /// here; this handler ignores every other flag.
        /// </summary>
        private void Manager_onProgressChanged(Events.Common_ProgressChanged evnt)
        {
            switch (evnt.flag)
            {
                case Progress.ProgressFlag.partition_available_online:
                    EnableAvailableButton();
                    break;
            }
        }

        /// <summary>
        /// Shows the character badge when perk skills are available. Badges in this class fade in
        /// over 0.4 and, where they fade out, over 0.2.
        /// </summary>
        private void CheckCharacterSign()
        {
            bool _sign_res;
            _sign_res = false;

            if (Progress.Perk.HaveAvailableSkills())
                _sign_res = true;

            if (_sign_res)
                signCharacter.FadeIn(0.4f);
            else
                signCharacter.FadeOut(0.2f);
        }

        private void CheckUpgradeSign()
        {
            bool _sign_res;
            _sign_res = false;

            // With no selected car the badge is hidden; otherwise it shows when at least one
            // upgrade is available.
            if (DB.Cars.Car.selected != null && DB.Cars.Car.selected.GetAvailableUpgrades() > 0)
                _sign_res = true;

            if (_sign_res)
                signUpgrade.FadeIn(0.4f);
            else
                signUpgrade.FadeOut(0.2f);
        }

        private void CheckStorageSign()
        {
            bool _sign_res;
            _sign_res = false;

            if (DB.Chest.Chest.ActionAvailable())
                _sign_res = true;

            if (_sign_res)
                signStorage.FadeIn(0.4f);
            else
                signStorage.FadeOut(0.2f);
        }

        /// <summary>
        /// The shop badge shows while the premium-shop collection has any action. It is hidden at
        /// once instead of fading out.
        /// </summary>
        private void CheckShopSign()
        {
            bool _sign_res;
            _sign_res = false;

            if (DB.PremiumShop.Actions.ShopAction.GetActionsByCollection(DB.PremiumShop.Actions.ShopActionCollection.premium_shop).Count > 0)
                _sign_res = true;

            if (_sign_res)
                signShop.FadeIn(0.4f);
            else
                signShop.Hide();
        }

        /// <summary>
        /// The dealer badge shows while any action of the autodealer sale type exists, and is
        /// hidden at once otherwise.
        /// </summary>
        private void CheckDealerSign()
        {
            var dealerActions = DB.PremiumShop.Actions.ShopAction.GetActionsByType<DB.PremiumShop.Actions.Sales.Autodealer.IAutodealerSale>();
            
            if (dealerActions.Count > 0)
                signDealer.FadeIn(0.4f);
            else
                signDealer.Hide();
        }

        /// <summary>
        /// Rechecks all five badges. It runs from the constructor and from every Activation, which
        /// also restores badges that Deactivation faded out.
        /// </summary>
        private void CheckSigns()
        {
            CheckCharacterSign();
            CheckUpgradeSign();
            CheckStorageSign();
            CheckShopSign();
            CheckDealerSign();
        }

        /// <summary>
        /// When shop actions have unseen changes, the bubble's running animation is stopped, a
        /// 0.6-second delay animation runs, and its completion callback fades the bubble and its
        /// children in over 0.6. With no changes it is hidden immediately.
        /// </summary>
        private void CheckSpecialOffers()
        {
            if (DB.PremiumShop.Actions.ShopAction.haveChanges)
            {
                newOffersBuble.StopAnimation().Animate(0.6f, ()=>{
                    newOffersBuble.FadeInRecursively(0.6f);
                }, new LanteTra.UI.Animations.Delay());
            }
            else
                newOffersBuble.Hide();
        }

        /// <summary>
        /// Only turns badges on: a false argument leaves that badge as it is. There is no dealer
        /// option, and any later Check call can hide a badge shown here.
        /// </summary>
        public void ForseSing(bool character = false, bool upgades = false, bool storage = false, bool shop = false)
        {
            if (character)
                signCharacter.FadeIn(0.2f);

            if (upgades)
                signUpgrade.FadeIn(0.2f);

            if (storage)
                signStorage.FadeIn(0.2f);

            if (shop)
                signShop.FadeIn(0.2f);
        }

        /// <summary>
        /// A disabled button ignores events, is tinted grey and gets the grey caption material; an
        /// enabled one is white with the normal material. All parameters default to false, so a
        /// call with no arguments disables all seven buttons.
        /// </summary>
        public void EnableButtons(bool pers = false, bool upgrades = false, bool cars = false, bool dealer = false, bool storage = false, bool shop = false, bool race = false)
        {
            buttons[0].IgnoreEvents(!pers).color = pers ? Color.white : Color.gray;
            buttons[1].IgnoreEvents(!upgrades).color = upgrades ? Color.white : Color.gray;
            buttons[2].IgnoreEvents(!cars).color = cars ? Color.white : Color.gray;
            buttons[3].IgnoreEvents(!dealer).color = dealer ? Color.white : Color.gray;
            buttons[4].IgnoreEvents(!storage).color = storage ? Color.white : Color.gray;
            buttons[5].IgnoreEvents(!shop).color = shop ? Color.white : Color.gray;
            buttons[6].IgnoreEvents(!race).color = race ? Color.white : Color.gray;


            labels[0].SetSharedMaterial( pers ? availableLabel : unavailableLabel );
            labels[1].SetSharedMaterial( upgrades ? availableLabel : unavailableLabel);
            labels[2].SetSharedMaterial( cars ? availableLabel : unavailableLabel);
            labels[3].SetSharedMaterial( dealer ? availableLabel : unavailableLabel);
            labels[4].SetSharedMaterial( storage ? availableLabel : unavailableLabel);
            labels[5].SetSharedMaterial( shop ? availableLabel : unavailableLabel);
            labels[6].SetSharedMaterial( race ? availableLabel : unavailableLabel);
        }

        /// <summary>
        /// Cars, storage and shop are always enabled. Character, upgrade, dealer (online) and race
        /// follow their progress flags.
        /// </summary>
        public void EnableAvailableButton()
        {
            EnableButtons(
                Progress.GameProgress.GetFlag(Progress.ProgressFlag.partition_available_character),
                Progress.GameProgress.GetFlag(Progress.ProgressFlag.partition_available_upgrade),
                true,
                Progress.GameProgress.GetFlag(Progress.ProgressFlag.partition_available_online),
                true,
                true,
                Progress.GameProgress.GetFlag(Progress.ProgressFlag.partition_available_race));
        }

        public override bool StopRendering()
        {
            return false;
        }

        /// <summary>
        /// Calls the base first, shows both rects, then queues one step per button and a final step
        /// of 0.25 that calls onComplited. Each button slides back up to bottom 0.046 and has its
        /// colour restored.
        /// </summary>
        public override void Activation(System.Action onComplited)
        {
            base.Activation(onComplited);

            backgorund.Show();
            holder.Show();

            ActionSequence seq = new ActionSequence(5, true);

            for (int i = 0; i < buttons.Length; i++)
            {
                // Copies the loop index so each queued closure keeps its own button index. A C#
                // for-loop variable is shared by every iteration, so capturing i directly would
                // make every closure read buttons.Length.
                int idx = i;
                seq.Add(0.07f, ()=>{
                    Element elm = buttons[idx];
                    // The restored colour follows notGeneratingEvent, so a button disabled by
                    // EnableButtons comes back grey and an enabled one white after Deactivation
                    // faded it out.
                    elm.Animate(0.25f,
                        new LanteTra.UI.Animations.Bottom(0.046f),
                        new LanteTra.UI.Animations.Color(elm.notGeneratingEvent ? Color.gray : Color.white));

                    // The background slides up to bottom 0 during the third button's step,
                    // part-way through the button sequence.
                    if (idx == 2)
                        backgorund.Animate(0.3f, new LanteTra.UI.Animations.Bottom(0f));
                });
            }

            seq.Add(0.25f, ()=>{
                onComplited();
            });

            CheckSigns();

            // Input is restored here after Deactivation turned it off on the holder.
            holder.IgnoreEvents(false);

            if (premiumIconHolder != null)
                premiumIconHolder.Enable();

            freeChestHolder.Enable();
            questHolder.Enable();
            rouletteIcon.Enable();
            CheckSpecialOffers();
        }

        /// <summary>
        /// Turns input off first so the buttons can't be clicked while sliding out. The background
        /// slides down by its own height of 0.182 screen heights, then hides and calls onComplited.
        /// </summary>
        public override void Deactivation(System.Action onComplited)
        {
            holder.IgnoreEvents(true);
                                                            
            backgorund.Animate(0.4f, ()=>
                {
                    backgorund.Hide(); 
                    onComplited();
                },
                new LanteTra.UI.Animations.Bottom(-0.182f));

            ActionSequence seq = new ActionSequence(5, true);
            for (int i = 0; i < buttons.Length; i++)
            {
                int idx = i;
                seq.Add(0.07f, ()=>{
                    // Each button slides down to -0.08 and fades to transparent white; Activation
                    // reverses both the position and the colour.
                    buttons[idx].Animate(0.25f, new LanteTra.UI.Animations.Bottom(-0.08f), new LanteTra.UI.Animations.Color(new Color(1f, 1f, 1f, 0f)));
                });
            }

            // Only visible badges are faded, and the shop and dealer badges are left as they are.
            if (signCharacter.realVisible)
                signCharacter.FadeOut(0.3f);

            if (signUpgrade.realVisible)
                signUpgrade.FadeOut(0.3f);
            if(signStorage.realVisible)
                signStorage.FadeOut(0.3f);

            if(newOffersBuble.realVisible)
                newOffersBuble.FadeOutRecursively(0.3f);

            seq.Add(0.3f, ()=>
            {
                // The holder is hidden at the end of the sequence only if the bar has not been
                // activated again in the meantime, so a quick reactivation is not hidden by this
                // step.
                if(!activated)
                    holder.Hide();
            });

            if (premiumIconHolder != null)
                premiumIconHolder.Disable();

            freeChestHolder.Disable();
            questHolder.Disable();
            rouletteIcon.Disable();
            base.Deactivation(onComplited);
        }
        
        /// <summary>
        /// Behaviour attached to each bottom-bar button: hover tints the element pinkish and
        /// applies a -5 pixel correction, leaving restores white and 0, and releasing runs the
        /// click action and then plays the click sound.
        /// </summary>
        public class BottomBar_Icons : ElementBehaviour
        {
            public override void AddToElement(Element sender)
            {
                // Without an action, releasing the finger only plays the click sound.
                AddToElement(sender, null);
            }

            public override void AddToElement(Element sender, System.Action action)
            {
                sender.OnFingerOver((s, e) =>
                {
                    // Any running animation is stopped first so the hover tint does not conflict
                    // with a slide or colour animation already in progress.
                    s.StopAnimation().Animate(0.1f, new LanteTra.UI.Animations.Color(new Color(1.0f, 0.8f, 0.8f)), new LanteTra.UI.Animations.PixrlCorrection(-5f));
                })
                .OnFingerOut((s, e) =>
                {
                    FingerTouchState touchState = e.addParams as FingerTouchState;
                    s.StopAnimation().Animate(0.1f, new LanteTra.UI.Animations.Color(Color.white), new LanteTra.UI.Animations.PixrlCorrection(0f));
                })
                .OnFingerUp((s, e) =>
                {
                    // The click action runs before the sound plays.
                    if (action != null)
                        action();
                    SoundManager.PlayIntarface("shared.bottom_menu_click");
                });
            }

        }

    }
}
