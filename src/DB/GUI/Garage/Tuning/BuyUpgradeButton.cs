/*
 * A gold-priced orange button that installs the selected tuning upgrade outright. SetUpgrade
 * stores the upgrade id and prices it by the selected car's class. A tap rechecks availability and
 * price and asks for more gold if the player is short. Otherwise it installs, charges, saves,
 * plays a sound and tells the tuning tree. A small title label is added on the first price update.
 */
using LanteTra;
using LanteTra.UI;
using DB.Progress;
using UnityEngine;
using LanteTra.UI.Font;
using LanteTra.UI.Animations;
using DB.Cars;
using DB.GUI;
using DB.GUI.Popup;

namespace DB.GUI.Garage.Tuning
{
    public class BuyUpgradeButton : ButtonShared 
    {
        TexturedRect iconGold;
        int upgradeID;
        UpgradeDesc currentUpgrade;
        readonly BottomMenu bottomMenu;
        int buyUpgradePrice;
        Label titleLabel;

        public BuyUpgradeButton(BottomMenu bottomMenu) : base(string.Empty, null, TextureSprite.roundBig_Orange)
        {
            height = new Unit(0.13f, SUnit.screenHeight);

            label.SetAlign(TextAlign.center);
            label.Style("width:100%;top:0.045sh;pixel-correction:0,0,0,0.11#sh;");
            label.SetFontSize(new Unit(0.06f, SUnit.screenHeight));

            // Taps are routed to InstallTap here, since the base constructor was given null.
            tapAction = InstallTap;

            this.bottomMenu = bottomMenu;
        }

        internal BuyUpgradeButton SetUpgrade(UpgradeDesc currentUpgrade)
        {
            Debug.Log("Buy Button setUpgrade ");

            this.currentUpgrade = currentUpgrade;
            upgradeID = currentUpgrade.id;
            
            UpdatePrice();
            return this;
        }

        void UpdatePrice()
        {
            // The price depends only on the car class, not on the upgrade: class B costs 600, and
            // any class other than A to D costs 2000.
            switch(Car.selected.prefab.carClass) {
                case CarClass.A: buyUpgradePrice = 300; break;
                case CarClass.B: buyUpgradePrice = 600; break;
                case CarClass.C: buyUpgradePrice = 900; break;
                case CarClass.D: buyUpgradePrice = 1200; break;
                default: buyUpgradePrice = 2000; break;
            }
            label.SetText(buyUpgradePrice.ToString("N", Helpers.numberFormat), false);
            // Created once on the first price update and reused afterwards.
            if (titleLabel == null)
                titleLabel = new Label(new ScreenHeight(0.04f)).SetText(Localization.GetString("tuning.button.buy"), false).Style("width:100%;height:0.03sh;pixel-correction:0,0,0,0.10#sh;top:0.01sh;z-index:5;")
                    .AppendTo(this) as Label;
        }

        protected override void CreateAdditionContent()
        {
            base.CreateAdditionContent();

            Atlas atlas = MenuTuningTree.textureAtlas;

            iconGold = new TexturedRect().SetSprite(Atlas.Get("shared")["icon.gold.70"], SpriteSetMode.textureAndSize)
                .Style("middle:0.0sh;left:0.02sh;z-index:5;")
                .AppendTo(this) as TexturedRect;
        }
        protected override void HiglightOn()
        {
            base.HiglightOn();
            // StopAnimation runs first so a quick on/off does not leave two colour animations
            // competing on the icon.
            iconGold.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(UnityEngine.Color.black));
        }
        protected override void HiglightOff()
        {
            base.HiglightOff();
            iconGold.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(UnityEngine.Color.white));
        }

        void InstallTap()
        {
            if(!Car.selected.CheckUpgradeAvailable(upgradeID))
                return;

            UpgradeDesc upgrade = Car.selected.prefab.GetUpgrade(upgradeID);
            // The price is recomputed at tap time from Car.selected, so it matches the car
            // actually being upgraded.
            UpdatePrice();

            if(PlayerState.gold < buyUpgradePrice) {
                // The popup gets the shortfall: a 600 price with 450 gold asks for 150.
                new NeedMoreGold(buyUpgradePrice - PlayerState.gold);
                return;
            }

            Car.selected.InstallUpgrade(upgradeID);
            PlayerState.AddGold(-buyUpgradePrice);

            // Saved after both the install and the charge, so both persist together.
            GameProgress.Save();
            string drum = "shared.parton";
            // Pitch and volume are randomized slightly so repeated installs do not sound
            // identical.
            float pitch = Random.Range(0.8f, 0.9f);
            float volume = Random.Range(0.9f, 1.1f);
            LanteTra.UI.SoundManager.PlayIntarface(drum, pitch, false, 0, volume);
            bottomMenu.tuningTree.UpgradeInstalled(upgradeID);

            Metrics.LogEvent("gold.spend", new MetricEventParam("buyUpgrade", new MetricEventParam[] { new MetricEventParam(Car.selected.prefab.carClass.ToString(), upgradeID) }));
        }
    }
}
