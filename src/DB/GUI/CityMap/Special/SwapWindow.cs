/*
 * Builds the window for a swap event. It sets the localized title and back picture, adds the card
 * holder after the base content, and always adds a start button whose action starts the event in
 * the region with the current booster_car and booster_pers boosters.
 */
using LanteTra;
using LanteTra.UI;
namespace DB.GUI.CityMap.Special
{
    public class SwapWindow : EventWindow
    {
        Activty.Events.SwapActivity swapActivity;

        public SwapWindow(Activty.Region region, Activty.Events.SwapActivity swapActivity) : base(region, swapActivity)
        {
            this.swapActivity = swapActivity;
            SetTitle(Localization.GetString("activity.mode.event") + " " + Localization.GetString("activity.raceType.swap"));
            SetBackPicture("begin_race.speed");
        }

        protected override void CreateContent()
        {
            base.CreateContent();
            CreateCardHolder(activity);

            CreateStartButton(
                swapActivity,
                1,
                DefaultStartChecking,
                () =>
                {
                    region.StartEventActivity(eventActivity, new Boosters.Booster[]
                    {
                        booster_car.currentBooster,
                        booster_pers.currentBooster
                    }
                    );
                });
        }
    }
}
