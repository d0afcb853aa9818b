/*
 * Walks the player from the garage to the first ladder race on the region map, then completes
 * after a lost ladder race through an ending dialog. Entering the garage before the map was ever
 * shown puts up a hint toward the bottom icon and limits garage buttons. Preparing the map either
 * plays an intro dialog, whose close unlocks the ladder through GloabelTrainingScript, or unlocks
 * it directly. A loss at ladder level 1 or higher hides the ladder icon and sets a flag, so the
 * next completed map state opens the ending dialog; Complite then posts a back-button hint and
 * adds follow-up quests.
 */
using System.Collections.Generic;
using LanteTra.UI;
using LanteTra;
using LanteTra.Common;
using DB.Activty;
using System.Text;
using DB.GUI.CityMap;
using DB.GUI;
// using LanteTra.Analytics.GoogleAnalytics; (no such namespace in this version)
using DB.Events;
using DB.Environments;
using DB.GUI.Controllers;
using DB.GUI.Tutorial;
using DB.GUI.Garage;
using DB.Progress.MetaData;
using DB.Cars;
using OwnerGarage = DB.Environments.OwnerGarage;

namespace DB.Progress.Quests.Training{
	public class Ladder : HiddenQuest {

		public Ladder():
		base(QuestID.training_LadderRace)
		{}

		private DialogWindow dialog_Garage;
		/// <summary>
		/// Not persisted, so a pending ending dialog is lost on reload.
		/// </summary>
		private bool needShowLoseDialog;
		private InfoWindow infoWindow;

		public override void Init()
		{
			base.Init();
			
			Manager.onEnvironmentStateChanged += OnEnvironmentStateChanged;
			Manager.onMapRegionPrepareToShow += RegionMapPrepareToShow;
			Manager.onRaceEnded += RaceEnded;
		}

        private void RaceEnded(Race_Ending evnt)
        {
			if(!evnt.state.winner)
			{
				Region r = Region.Get(0);
				// A loss at level 0 triggers nothing; a win records its milestone only at level 0.
				if(r.currentLadderLevel >= 1)
				{
					needShowLoseDialog = true;
					ladderIcon.Hide();

					GameMetaData.milestones.Reach("First Ladder Lose");
				}
			}
			else
			{
				Region r = Region.Get(0);
				if(r.currentLadderLevel == 0)
				{
					GameMetaData.milestones.Reach("First Ladder Win");
				}
			}
        }

        private List<ActivitiIcon> iconsList;
		private ActivitiIcon ladderIcon;
		private bool mapShowed;

        private void RegionMapPrepareToShow(MapView_RegionPrepareToShow evnt)
        {
			List<ActivitiIcon> icons = MapView.current.currentIconList;

			for(int i = 0, imax = icons.Count; i < imax; i++)
			{
				ActivitiIcon icon = icons[i];

				if(icon.activity is Activity_Ladder)
				{
					// The last ladder icon in the list is kept for hiding and highlighting.
					ladderIcon = icon;
				}
			}

			iconsList = icons;

			GloabelTrainingScript t = Quest.GetExisting<GloabelTrainingScript>();
			// Expects GloabelTrainingScript to exist; the intro plays only while the ladder is
			// still locked.
			if(!t.IsRaceAvailable( GloabelTrainingScript.ActivityType.ladder ))
			{
				InitDialogs();
			}
			else
			{
				ShowLadderIcon();
			}
        }

        private void OnEnvironmentStateChanged(Environment_StateChanged evnt)
        {
			if(evnt.environment is MapViewNew)
			{
				// Set on any map state change and persisted as "showed", so later garage visits
				// skip the hint.
				mapShowed = true;

				if(infoWindow != null && !infoWindow.removed)
					infoWindow.Remove();

				// Only the complete state opens the ending dialog; needShowLoseDialog is not
				// cleared here.
				if(evnt.state == LanteTra.WindowState.complite && needShowLoseDialog)
				{
					float time = UnityEngine.Time.realtimeSinceStartup;

					dialog_Garage = new DialogWindow("training/training.ladder.ending", delegate(){
						// The delay counts 0.6 s from the request and starts at once if loading
						// took longer.
						float timeToStart = 0.6f - (UnityEngine.Time.realtimeSinceStartup - time);

						dialog_Garage.BindEvents(DialogEndedClosed);

						if(timeToStart <= 0)
						{
							dialog_Garage.Start();
						}
						else
						{
							new Timer(timeToStart, dialog_Garage.Start, "Training_Ladder.dialog_N1");
						}
					});
				}
			}
			else if(evnt.environment is OwnerGarage && !mapShowed)
			{
				ShowRaceBeginHelp();
			}
        }

		private void ShowRaceBeginHelp()
		{
			// Screens with aspect below 1.4 place the hint at 0.49sh with the arrow at its end,
			// wider ones at 0.54sh centred; InvariantCulture keeps a '.' decimal point in the
			// style string.
			float mid = LanteTra.UI.GUI.aspectRation < 1.4f ? 0.49f : 0.54f;
			ArrowPosition align = LanteTra.UI.GUI.aspectRation < 1.4f ? ArrowPosition.end : ArrowPosition.middle;

			if(infoWindow != null && !infoWindow.removed)
				infoWindow.Remove();

			infoWindow = new InfoWindow();
			infoWindow.Style("bottom:0.25sh;center:" + mid.ToString(System.Globalization.CultureInfo.InvariantCulture) + "sh;");
			infoWindow.SetText(Localization.GetString("training.firstRace.tapBottomIcon"), 0.7f);
			infoWindow.SetArrow(ArrowSide.bottom, align).StartArrawAnimation();
			
			GarageMainMenu _garage = GarageMainMenu.current;

			// The car collection button is enabled only with more than one player car.
			bool carCollectionAvailable = Car.playerCars.Count > 1;

			_garage.EnableButtons(false, false, carCollectionAvailable, false, false, false, true);
		}

		private void InitDialogs()
		{
			float time = UnityEngine.Time.realtimeSinceStartup;

			dialog_Garage = new DialogWindow("training/training.ladder.intro", delegate(){
				float timeToStart = 0.6f - (UnityEngine.Time.realtimeSinceStartup - time);

				dialog_Garage.BindEvents(DialogClosed);

				if(timeToStart <= 0)
				{
					dialog_Garage.Start();
				}
				else
				{
					new Timer(timeToStart, dialog_Garage.Start, "Training_Ladder.dialog_N2");
				}
			});
		}

		private void DialogClosed(int exitCode)
		{
            ShowLadderIcon();
		}

		private void DialogEndedClosed(int exitCode)
		{
			Complite();
		}

		public override void Complite()
		{
			base.Complite();

			infoWindow = new InfoWindow();
			infoWindow.Style("top:0.17sh;left:0.02sh;");
			infoWindow.SetText(Localization.GetString("training.ladder.backButton"), 0.7f);
			infoWindow.SetArrow(ArrowSide.top, ArrowPosition.begin).StartArrawAnimation();
			Quest.AddQuest(QuestID.region_1_RandomWin_1);
			Quest.AddQuest(QuestID.region_1_DragTime_1);
			Quest.AddQuest(QuestID.region_1_CarStyling);

			Quest.AddQuest(QuestID.training_FirstQuest);
		}

        private void ShowLadderIcon()
        {
            GloabelTrainingScript t = Quest.GetExisting<GloabelTrainingScript>();
			// The ladder is unlocked first so its icon fades in before being marked new.
			t.UnlockActivity(GloabelTrainingScript.ActivityType.ladder);
			//выставить иконку в состоние «новая»
			ladderIcon.SetHighlightMark();
        }

        protected override void Remove()
		{
			base.Remove();
			Manager.onMapRegionPrepareToShow -= RegionMapPrepareToShow;
			Manager.onEnvironmentStateChanged -= OnEnvironmentStateChanged;
			Manager.onRaceEnded -= RaceEnded;
		}

		public override void ParceJSON(Dictionary<string, object> json) {
			base.ParceJSON(json);

			mapShowed = json.GetInt("showed") != 0;
		}

		protected override void ToJSON(StringBuilder stream) {
			base.ToJSON(stream);
			stream.Append(",\"showed\":").Append(mapShowed ? 1 : 0);
		}
	}
}
