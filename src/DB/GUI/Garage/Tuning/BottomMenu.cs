/*
 * Runs the bottom bar of the tuning screen, which shows what the chosen upgrade costs and either
 * an install button or a status line. The parent menu's element-selection event drives SetUpgrade,
 * which loads the upgrade into four resource slots, queues staggered show or hide steps for them
 * and refreshes the button. Resource count changes schedule the same refresh for after the current
 * update. The changeHandled flag is shared by these paths so that several triggers collapse into
 * one refresh. A tap on the button rechecks availability, resources and silver, spends them, saves
 * progress and reports the install to the parent menu; UpgradeButton is that button, a price label
 * beside gear and silver icons that tint on highlight.
 */
using System;
using DB.Cars;
using DB.Events;
using DB.GUI.Popup;
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Font = LanteTra.UI.Font;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Garage.Tuning {
    using Cars = DB.Cars;
    using Events = DB.Events;
    public class BottomMenu : TexturedRect {
        /// <summary>
        /// One slot per cost field of an upgrade (resource_0 to resource_3), so slot i always shows
        /// resource_i.
        /// </summary>
        ResourceSlot[] _resourceHolders;
        ActionSequence appearingSequence;
        MenuTuningTree parent;

        UpgradeButton installButton;
        Label upgradeState;
        const float appearDelay = 0.05f;

        /// <summary>
        /// True while a refresh of the install button is pending or while InstallTap spends
        /// resources; UpdateInstallButtonState clears it as its first step, so triggers arriving
        /// before that run are dropped.
        /// </summary>
        bool changeHandled = false;
        int currentUpgradeId;
        /// <summary>
        /// Kept alongside the id so that a deferred refresh reads the costs of whichever upgrade is
        /// selected at the moment it runs.
        /// </summary>
        UpgradeDesc currentUpgrade;

        public BottomMenu (MenuTuningTree parent) {
            Atlas atlas = MenuTuningTree.textureAtlas;
            SetSprite(atlas["bottomMenu.back"])
                .Style("width:100%;height:0.1505sh;bottom:0px;z-index:15;")
                .AppendTo(parent.container);

            // Starts hidden; UpdateInstallButtonState fades it in only when the upgrade is
            // available and every cost is covered.
            installButton = (new UpgradeButton(InstallTap))
                .Style("center:0.3289sh;top:0.0157sh;width:0.39sh;").AppendTo(this).Hide() as UpgradeButton;

            var resourceContainer = (new Rect())
                .Style("width:0.52sh;height:100%;center:-0.32sh;top:0sh;color:#fff1;")
                .AppendTo(this);

            _resourceHolders = new ResourceSlot[4];

            // When this progress flag is unset, the slots below ignore events, so tapping them
            // does not open the resource description.
            bool resourceSlotsAvailable = DB.Progress.GameProgress.GetFlag(DB.Progress.ProgressFlag.__Legacy__partition_available_upgrade_styling_wheels);

            for (int i = 0; i < _resourceHolders.Length; i++) {
                // A tap on a slot opens the description of its resource, placed at the slot's
                // horizontal position.
                _resourceHolders[i] = (new ResourceSlot(slot => {
                    ResourceDescripter.ShowResource(slot.resource.resource, slot.v2Position.x);
                }))
                    .AppendTo(resourceContainer) as ResourceSlot;

                // Slots sit 0.1289 screen heights apart from the container's left edge, so slot 3
                // starts at 0.3867 sh.
                _resourceHolders[i].left = new Unit(i * 0.1289f, SUnit.screenHeight);
                _resourceHolders[i].top = new Unit(0.021f, SUnit.screenHeight);

                if (!resourceSlotsAvailable)
                    _resourceHolders[i].IgnoreEvents(true);
            }

            // Sized to the slot count because SetUpgrade queues at most one appear or disappear
            // step per slot. Kept while the menu lives (Remove ends it): SetUpgrade refills it.
            appearingSequence = new ActionSequence(_resourceHolders.Length, false);

            this.parent = parent;

            upgradeState =
                (new Label(new LanteTra.UI.Unit(0.055f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top).SetText(LanteTra.Localization.GetString("menu.tuning.selectItem")))
                    .SDF_SetThreshold(0.07f, 0.5f)
                    .Style("width:1.1sh;center:0px;top:0.038sh;")
                    .AppendTo(this) as Label;
            upgradeState.color = new Color(0.6f, 0.6f, 0.6f);

            // Every selection in the tuning tree is routed into SetUpgrade.
            parent.onElementSelect += SetUpgrade;
            Manager.onResource_CountChanged += ResourceCountChanged;
        }

        public ResourceSlot[] resourceHolders {
            get { return _resourceHolders; }
        }

        /// <summary>
        /// The tuning menu this bar belongs to; it is told when an upgrade gets installed.
        /// </summary>
        public MenuTuningTree tuningTree {
            get { return parent; }
        }

        /// <summary>
        /// Does not refresh at once: the refresh runs once after the update, so a burst of count
        /// changes within one frame costs a single refresh.
        /// </summary>
        void ResourceCountChanged (Events.Resource_CountChanging evnt) {
            if (changeHandled)
                return;

            changeHandled = true;
            LanteTra.Application.ExecuteAfterUpdate(UpdateInstallButtonState);
        }

        /// <summary>
        /// Checks availability, then each of the four costs, then silver; a failed check returns
        /// with nothing spent, and only a silver shortfall shows a popup, e.g. price 500 with 320
        /// silver asks for 180.
        /// </summary>
        void InstallTap () {
            if (!Cars.Car.selected.CheckUpgradeAvailable(currentUpgradeId))
                return;

            UpgradeDesc upgrade = Car.selected.prefab.GetUpgrade(currentUpgradeId);
           
            if (!Resource.CheckResource(upgrade.resource_0))
                return;
            if (!Resource.CheckResource(upgrade.resource_1))
                return;
            if (!Resource.CheckResource(upgrade.resource_2))
                return;
            if (!Resource.CheckResource(upgrade.resource_3))
                return;
            if (PlayerState.silver < upgrade.price) {			
                new NeedMoreSilver(upgrade.price - PlayerState.silver);
                return;
            }
            // The upgrade is installed before anything is spent; the checks above are what make
            // the payment below possible.
            Car.selected.InstallUpgrade(currentUpgradeId);

            // Raised around the decrements so the resource count events they fire are ignored by
            // ResourceCountChanged, then lowered before the parent is notified.
            changeHandled = true;
            Resource.Decrement(upgrade.resource_0);
            Resource.Decrement(upgrade.resource_1);
            Resource.Decrement(upgrade.resource_2);
            Resource.Decrement(upgrade.resource_3);
            changeHandled = false;

            PlayerState.AddSilver(-upgrade.price, CurrencyStream.out_car_upgrade_install);

            // Saved only after the install and every payment have been applied.
            GameProgress.Save();
            SoundManager.PlayIntarface("shared.parton", UnityEngine.Random.Range(0.8f, 0.9f), false, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
            // Lets the tuning menu update the tree; this bar is not refreshed here.
            parent.UpgradeInstalled(currentUpgradeId);
        }

        /// <summary>
        /// Installed upgrades get the status line and hidden slots and return early; otherwise the
        /// slots are filled and, unless a refresh is already pending, the install button is
        /// refreshed at once.
        /// </summary>
        public void SetUpgrade (UpgradeDesc upgrade) {
            
            currentUpgrade = upgrade;
            currentUpgradeId = upgrade.id;
            // Drops steps still queued for the previous selection, so a quick reselection does not
            // replay stale appear or disappear steps.
            appearingSequence.Clear();
            

            bool state = Car.selected.GetUpgradeState(currentUpgradeId);
            if (state) {
                installButton.FadeOut(0.2f);
                
                for (int i = 0; i < _resourceHolders.Length; i++) {
                    _resourceHolders[i].Desappear();
                }
                upgradeState
                    .SetText(LanteTra.Localization.GetString("menu.tuning.alreadyInstalled"))
                    .SetAlign(Font.TextAlign.center)
                    .SetColor(new Color(0.8f, 1f, 0.8f))
                    .FadeIn(0.2f);
                return;
            }

            // Slot contents change right away; only their visibility goes through the sequence.
            _resourceHolders[0].SetResource(upgrade.resource_0);
            _resourceHolders[1].SetResource(upgrade.resource_1);
            _resourceHolders[2].SetResource(upgrade.resource_2);
            _resourceHolders[3].SetResource(upgrade.resource_3);

            // A step is queued only when a slot's visibility must change, each 0.05 s after the
            // last; e.g. going from two costs to three queues just one Appear, for slot 2.
            if (upgrade.resource_0.resource != ResourceID.none) {
                if (!_resourceHolders[0].slotVisible) {
                    appearingSequence.Add(appearDelay, () => _resourceHolders[0].Appear());
                }
            }
            else {
                if (_resourceHolders[0].slotVisible)
                    appearingSequence.Add(appearDelay, () => _resourceHolders[0].Desappear());
            }

            if (upgrade.resource_1.resource != ResourceID.none) {
                if (!_resourceHolders[1].slotVisible) {
                    appearingSequence.Add(appearDelay, () => _resourceHolders[1].Appear());
                }
            }
            else {
                if (_resourceHolders[1].slotVisible)
                    appearingSequence.Add(appearDelay, () => _resourceHolders[1].Desappear());
            }

            if (upgrade.resource_2.resource != ResourceID.none) {
                if (!_resourceHolders[2].slotVisible) {
                    appearingSequence.Add(appearDelay, () => _resourceHolders[2].Appear());
                }
            }
            else {
                if (_resourceHolders[2].slotVisible)
                    appearingSequence.Add(appearDelay, () => _resourceHolders[2].Desappear());
            }

            if (upgrade.resource_3.resource != ResourceID.none) {
                if (!_resourceHolders[3].slotVisible) {
                    appearingSequence.Add(appearDelay, () => _resourceHolders[3].Appear());
                }
            }
            else {
                if (_resourceHolders[3].slotVisible)
                    appearingSequence.Add(appearDelay, () => _resourceHolders[3].Desappear());
            }


            // A pending deferred refresh reads currentUpgrade when it runs, which is now this
            // upgrade, so refreshing again here would be redundant.
            if (changeHandled)
                return;
            changeHandled = true;
            UpdateInstallButtonState();
        }

        /// <summary>
        /// Chooses one of three outcomes: not available (status text), available but short of a
        /// resource (status text), or both fine (button showing the price, status text hidden).
        /// </summary>
        void UpdateInstallButtonState () {
            changeHandled = false;

            // Each of the four cost entries is checked; any failure marks the upgrade as
            // unaffordable.
            bool allResoursesAvailable = true;
            if (!Resource.CheckResource(currentUpgrade.resource_0))
                allResoursesAvailable = false;

            if (!Resource.CheckResource(currentUpgrade.resource_1))
                allResoursesAvailable = false;

            if (!Resource.CheckResource(currentUpgrade.resource_2))
                allResoursesAvailable = false;

            if (!Resource.CheckResource(currentUpgrade.resource_3))
                allResoursesAvailable = false;

            bool upgradeReady = Cars.Car.selected.CheckUpgradeAvailable(currentUpgradeId);
            if (upgradeReady) {
                if (allResoursesAvailable) {
                    // Fades only on a visibility change, stopping any running fade first so that
                    // an earlier fade-out cannot finish after this fade-in.
                    if (!installButton.realVisible) {
                        installButton.StopAnimation(true).FadeIn(0.2f);
                    }
                    installButton.SetPrice(currentUpgrade.price);
                    upgradeState.Hide();
                } else {
                    if (installButton.realVisible) {
                        installButton.StopAnimation(true).FadeOutRecursively(0.2f);
                    }
                    upgradeState
                        .SetText(LanteTra.Localization.GetString("menu.tuning.notEnoughResources"))
                        .SetAlign(Font.TextAlign.right)
                        .SetColor(new Color(1f, 0.8f, 0.8f))
                        .FadeIn(0.2f);
                }
                
            } else {
                if (installButton.realVisible) {
                    installButton.StopAnimation(true).FadeOutRecursively(0.2f);
                }
                upgradeState
                    .SetText(LanteTra.Localization.GetString("menu.tuning.notAvailable"))
                    .SetAlign(Font.TextAlign.right)
                    .SetColor(new Color(1f, 0.8f, 0.8f))
                    .FadeIn(0.2f);
            }
        }

        

        /// <summary>
        /// Ends the appearing sequence so queued steps do not run on removed slots, and detaches
        /// from the global resource event.
        /// </summary>
        public override void Remove () {
            base.Remove();
            appearingSequence.Remove();
            Manager.onResource_CountChanged -= ResourceCountChanged;
        }
    }

    /// <summary>
    /// Install button whose label shows the price, laid out to the right of a gear icon and a
    /// silver icon.
    /// </summary>
    public class UpgradeButton : ButtonShared {
        TexturedRect iconGear;
        TexturedRect iconSilver;

        public UpgradeButton (Action tapAction) :
            base(string.Empty, tapAction, TextureSprite.roundBig) {

            // The label starts at 0.175 sh, after the gear icon (0.03 sh) and the silver icon
            // (0.111 sh) added in CreateAdditionContent.
            height = new Unit(0.1276f, SUnit.screenHeight);
            label.SetAlign(Font.TextAlign.left);
            label.Style("width:0.171sh;left:0.175sh;top:0.017sh;");
            label.SetFontSize(new Unit(0.07f, SUnit.screenHeight));
            
        }

        public void SetPrice (int price) {
            // Uses the "N" numeric format under Helpers.numberFormat, so separators follow that
            // format.
            label.SetText(price.ToString("N", Helpers.numberFormat));
        }

        protected override void CreateAdditionContent () {
            base.CreateAdditionContent();
            Atlas atlas = MenuTuningTree.textureAtlas;

            iconGear = (new TexturedRect())
                .SetSprite(atlas["button.icon"])
                .Style("middle:0px;left:0.03sh;z-index:5;")
                .AppendTo(this) as TexturedRect;

            iconSilver = (new TexturedRect())
                .SetSprite(Atlas.Get("shared")["icon.silver.45"])
                .Style("middle:0px;left:0.111sh;z-index:5;")
                .AppendTo(this) as TexturedRect;
        }


        /// <summary>
        /// On highlight both icons tint to black over 0.07 s, each stopping its current animation
        /// first; HiglightOff tints them back to white the same way.
        /// </summary>
        protected override void HiglightOn () {
            base.HiglightOn();
            iconGear.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(Color.black));
            iconSilver.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(Color.black));
        }

        protected override void HiglightOff () {
            base.HiglightOff();
            iconGear.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(Color.white));
            iconSilver.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(Color.white));
        }
    }
}
