/*
 * Builds the city-map window that starts a random race: the constructor picks a localized title
 * from race type and length, and CreateContent adds a start button passing the activity and both
 * current boosters to the region, then card, booster and description holders.
 */
using DB.Activty;

namespace DB.GUI.CityMap
{
    public class BeginRandomRaceWindows : BeginRaceWindow
    {
        /// <summary>
        /// Same object as the base activity, kept as Activity_Random for the start call.
        /// </summary>
        Activity_Random randomActivity;
        public BeginRandomRaceWindows(Region region, Activity_Random activity): base(region, activity)
        {
            randomActivity = activity;
            
            // Drag variants append a suffix indexed by the length enum's value in
            // raceLengthModiff; breakout has no suffix, and other types set no title here.
            switch(activity.raceDefinition.type)
            {
                case RaceType.drag:
                    this.SetTitle(LanteTra.Localization.GetString("race.title.drag" + BeginRaceWindow.raceLengthModiff[(int)activity.raceDefinition.length]));
                    break;
                case RaceType.expert_drag:
                    this.SetTitle(LanteTra.Localization.GetString("race.title.drag_expert" + BeginRaceWindow.raceLengthModiff[(int)activity.raceDefinition.length]));
                    break;
                case RaceType.rollon_drag:
                    this.SetTitle(LanteTra.Localization.GetString("race.title.drag_rollon" + BeginRaceWindow.raceLengthModiff[(int)activity.raceDefinition.length]));
                    break;
                case RaceType.breakout:
                    this.SetTitle(LanteTra.Localization.GetString("race.title.breakout"));
                    break;
            }
            this.SetBackPicture("begin_race.speed");
        }

        protected override void CreateContent()
        {
            base.CreateContent();
            
            this.CreateStartButton(
                randomActivity,
                1,
                this.DefaultStartChecking,
                ()=>
                {
                    // Boosters are read when the action runs, not when the button is built, so
                    // current selections are passed.
                    this.region.StartRandomAcivity(randomActivity, new Boosters.Booster[]{booster_car.currentBooster, booster_pers.currentBooster});
                }, true
            );
            
            this.CreateCardHolder(this.activity);
            this.CreateBoosterHolder(Cars.Car.selected, this.activity);
            this.CreateRaceDesctiprion();
        }
    }
}
