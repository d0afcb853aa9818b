/*
 * Shows the start window for a boss race. It loads a region-specific background in the background
 * and titles the window with the boss progress. Its start button launches the boss activity with
 * the chosen car and character boosters.
 */
using DB.Environments;
using UnityEngine;
using LanteTra.UI;
using LanteTra;
using DB.Boosters;
using DB.Characters;

namespace DB.GUI.CityMap {
    public class BeginBossRaceWindows : BeginRaceWindow {
        public readonly Activty.Activity_Boss bossActivity;
        private static string[] iconNames;
        private static string[] regionNames;

        public BeginBossRaceWindows(Activty.Region region, Activty.Activity_Boss activity): base(region, activity) {
            bossActivity = activity;

            // Both lookup tables are static and filled once, by the first window built. region.id
            // indexes regionNames and bossId indexes iconNames, so each must lie in 0..6.
            if (iconNames == null) {
                iconNames = new string[] { string.Empty, "back_1", "back_2", "back_3", "back_4", "back_5", "back_6" };
                regionNames = new string[] { "boss_r_0", "boss_r_1", "boss_r_2", "boss_r_3", "boss_r_4", "boss_r_5", "boss_r_6" };
            }
            SetBackPicture("begin_race.speed");
            // The default picture stays until the bundle arrives; the callback checks removed so a
            // window closed in the meantime is left untouched.
            BundleManager.GetBundle(regionNames[region.id], (bundle) => {
                if (removed) return;
                SetBackPicture(bundle.GetObject<Texture>(iconNames[activity.bossId]));
            });
            // With progress 2 of 5, the title reads the localized boss title followed by "2/5".
            SetTitle(string.Format("{0} {1}/{2}", Localization.GetString("race.title.boss"), activity.progress_current, activity.progress_length));
        }

        protected override void CreateContent() {
            base.CreateContent();

            CreateStartButton(activity, 2, DefaultStartChecking, () => {
                // Both current boosters are passed, in car-then-character order.
                region.StartBossActivity(bossActivity, new Booster[]{booster_car.currentBooster, booster_pers.currentBooster});
            }, true);

            CreateCardHolder(activity);
            CreateBoosterHolder(Cars.Car.selected, activity);
            CreateRaceDesctiprion();
        }
    }
}
