/*
 * Builds the pre-race window for a ladder activity, whose start button launches the ladder with
 * both current boosters.
 */
using DB.Boosters;
using DB.Activty;
using LanteTra;
using UnityEngine;


namespace DB.GUI.CityMap
{
	public class BeginLadderRaceWindow : BeginRaceWindow
	{
		private Activity_Ladder ladderActivity;

		public BeginLadderRaceWindow(Region region, Activity_Ladder activity) : base (region, activity)
		{
			ladderActivity = activity;
			switch (activity.raceDefinition.type)
			{
			case RaceType.drag:
				// Only drag races get a title here, showing the current step and total length; the
				// drag title key is suffixed by the race length's entry in raceLengthModiff.
				SetTitle (Localization.GetFormatetString ("activity.ladder.titleTemplate", activity.currentStep, activity.totalLength, Localization.GetString ("race.title.drag" + raceLengthModiff[(int)activity.raceDefinition.length])));
				break;
			}
			SetBackPicture("begin_race.speed");
		}

		protected override void CreateContent()
		{
			base.CreateContent();
			// The lambda reads both boosters when it runs, so choices made after the content is
			// built still apply.
			CreateStartButton (activity, 1, DefaultStartChecking, () => {region.StartLadderAcivity (ladderActivity, new Booster[]{booster_car.currentBooster, booster_pers.currentBooster});}, true);
			CreateCardHolder (activity);
			CreateBoosterHolder (DB.Cars.Car.selected, activity);
			CreateRaceDesctiprion ();
		}
	}
}
