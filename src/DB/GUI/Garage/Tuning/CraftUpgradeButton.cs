/*
 * A blue button that builds the selected upgrade from resources plus silver. SetUpgrade shows the
 * upgrade's own silver price. A tap rechecks availability, resources and silver in that order.
 * Only when all three pass does it install the upgrade, spend resources and silver, save and
 * notify the tuning tree. The silver icon and title label are built in CreateAdditionContent and
 * darken while highlighted.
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
    public class CraftUpgradeButton : ButtonShared 
    {
        int resourceID;
        UpgradeDesc currentUpgrade;
        readonly BottomMenu bottomMenu;
        TexturedRect iconSilver;
        Label titleLabel;

        public CraftUpgradeButton(BottomMenu bottomMenu) : base(string.Empty, null, TextureSprite.roundBig_Blue)
        {
            height = new Unit(0.13f, SUnit.screenHeight);

            label.SetAlign(TextAlign.center);
            label.Style("width:100%;top:0.045sh;pixel-correction:0,0.01,0,0.11#sh;");
            label.SetFontSize(new Unit(0.06f, SUnit.screenHeight));

            tapAction = InstallTap;

            this.bottomMenu = bottomMenu;
        }

        internal CraftUpgradeButton SetUpgrade(UpgradeDesc currentUpgrade)
        {
            this.currentUpgrade = currentUpgrade;
            // resourceID holds the upgrade's id, and it is what InstallTap checks and installs.
            resourceID = currentUpgrade.id;

            SetPrice(this.currentUpgrade.price);

            return this;
        }

        void SetPrice(int price)
        {
            label.SetText(price.ToString("N", Helpers.numberFormat), false);
        }

        protected override void CreateAdditionContent()
        {
            base.CreateAdditionContent();
            Atlas atlas = MenuTuningTree.textureAtlas;

            iconSilver = new TexturedRect().SetSprite(Atlas.Get("shared")["icon.silver.70"], SpriteSetMode.textureAndSize)
                .Style("middle:0.0sh;left:0.02sh;z-index:5;")
                .AppendTo(this) as TexturedRect;


            // The title is white at 80% alpha; the highlight animates it to black and back to
            // white together with the icon.
            titleLabel = new Label(new ScreenHeight(0.04f)).SetText(Localization.GetString("tuning.button.build"), false).SetColorFilling(new UnityEngine.Color(1,1,1,0.8f)).Style("width:100%;height:0.03sh;pixel-correction:0,0.01,0,0.10#sh;top:0.01sh;z-index:5;")
                .AppendTo(this) as Label;
        }
        protected override void HiglightOn()
        {
            base.HiglightOn();
            iconSilver.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(UnityEngine.Color.black));
            titleLabel.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(UnityEngine.Color.black));
        }
        protected override void HiglightOff()
        {
            base.HiglightOff();
            iconSilver.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(UnityEngine.Color.white));
            titleLabel.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(UnityEngine.Color.white));
        }

        void InstallTap()
        {
            if(!Car.selected.CheckUpgradeAvailable(resourceID))
                return;

            // The upgrade is read from the current car here, so the resources and price checked
            // are the live ones, not the object stored by SetUpgrade.
            UpgradeDesc upgrade = Car.selected.prefab.GetUpgrade(resourceID);

            // If the resource check fails, the tap returns with nothing spent.
            if(! bottomMenu.CheckResources(upgrade)) {

                return;
            }

            if(PlayerState.silver < upgrade.price) {
                // The popup gets the shortfall, and resources are still untouched because they are
                // only decremented later.
                new NeedMoreSilver(upgrade.price - PlayerState.silver);
                return;
            }

            Car.selected.InstallUpgrade(resourceID);
            // BottomMenu's resource-change handling is switched off around the decrement and back
            // on afterwards, so it does not react while the purchase is in progress.
            bottomMenu.DisableResourceChangeHandle();
            Resource.Decrement(upgrade.resource_0, upgrade.resource_1, upgrade.resource_2, upgrade.resource_3);
            bottomMenu.EnableResourceChangeHandle();
            // The silver spend is tagged with the car-upgrade-install currency stream.
            PlayerState.AddSilver(-upgrade.price, CurrencyStream.out_car_upgrade_install);

            GameProgress.Save();
            string drum = "shared.parton";
            float pitch = Random.Range(0.8f, 0.9f);
            float volume = Random.Range(0.9f, 1.1f);
            LanteTra.UI.SoundManager.PlayIntarface(drum, pitch, false, 0, volume);
            bottomMenu.tuningTree.UpgradeInstalled(resourceID);
        }
    }
}
