using DB.Progress.Quests;
using DB.Progress.Quests.Training;
using LanteTra;
using UnityEngine;
using Xunit;
using Environment = LanteTra.Environment;

namespace Game.Tests
{
	public class TutorialTests : System.IDisposable
	{
		public void Dispose()
		{
			GameRun.ClearScreens();
		}

		/// <summary>The first active object of that name that the screen shows (not one an earlier test's screen left).</summary>
		static GameObject OnScreen(string name)
		{
			foreach (var go in GameObject.live)
			{
				Rect? rect = go.name == name && go.activeInHierarchy ? Player.Host.ScreenRect(go) : null;
				if (rect != null && rect.Value.Overlaps(new Rect(0, 0, Player.Host.ScreenWidth, Player.Host.ScreenHeight)))
					return go;
			}
			return null;
		}

		/// <summary>Reads the dialogs shown until done: a tap on each ActionButton as it comes.</summary>
		static void TapActionButtonsUntil(System.Func<bool> done)
		{
			for (int i = 0; i < 10 && !done(); i++)
			{
				GameRun.FramesUntil(() => done() || OnScreen("ActionButton") != null, 300);
				if (!done() && OnScreen("ActionButton") != null)
					GameRun.Tap(OnScreen("ActionButton"));
				GameRun.FramesUntil(done, 60);
			}
		}

		static Rect On(string name)
		{
			return Player.Host.ScreenRect(GameRun.Find(name)).Value;
		}

		/// <summary>
		/// A new profile begins with the career race's quest alone; its end adds the first-race
		/// training, which in the garage, after its intro dialog, points at the race button (the one
		/// button it leaves enabled), and the race button's tap opens the map, where the hint moves
		/// to the race icon.
		/// </summary>
		[Fact]
		public void NewProfileBeginsTheCareerThenPointsAtTheRaceButton()
		{
			GameRun.AtProfileSelect();
			GameRun.NewProfile();
			Assert.NotNull(Quest.GetExisting<CareerBegin>());
			Assert.Null(Quest.GetExisting<FirstRace>());

			// The career race's end completes its quest, as CareerBegin.RaceEnded does.
			Quest.GetExisting<CareerBegin>().Complite();
			Assert.NotNull(Quest.GetExisting<FirstRace>());
			Assert.Null(Quest.GetExisting<FirstCar>());

			DB.Environments.OwnerGarage.LoadGarage(null);
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.OwnerGarage && OnScreen("ActionButton") != null, 600));
			// The intro dialog (and any other the garage's coming raised) is read and closed.
			for (int i = 0; i < 5 && GameRun.Find("InfoWindow InfoWindow") == null; i++)
			{
				if (OnScreen("ActionButton") != null)
					GameRun.Tap(OnScreen("ActionButton"));
				GameRun.FramesUntil(() => GameRun.Find("InfoWindow InfoWindow") != null, 60);
			}
			Assert.NotNull(GameRun.Find("InfoWindow InfoWindow"));

			// The hint stands above the race button, its arrow down at it.
			Rect hint = On("InfoWindow InfoWindow"), race = On("RaceButton");
			Assert.True(hint.xMin < race.center.x && race.center.x < hint.xMax && hint.yMin > race.yMax);
			// The bottom bar takes its new enabled states; the race button's tap opens the map, whose
			// hint points at the race icon.
			GameRun.FramesUntil(() => false, 60);
			GameRun.Tap(GameRun.Find("RaceButton"));
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.MapViewNew && GameRun.Find("InfoWindow InfoWindow") != null, 300));
		}

		/// <summary>
		/// The first-car training ends when a car joins the garage, and adds the ladder's training and
		/// the script that unlocks the map's activities one by one. The car is chosen on its screen:
		/// after the intro dialog a tap on the dot of the car shown (car 0) brings the choose button.
		/// </summary>
		[Fact]
		public void FirstCarEndsOnTheFirstOwnedCarAndAddsTheLadderTraining()
		{
			GameRun.AtProfileSelect();
			GameRun.NewProfile();
			Quest.AddQuest(QuestID.training_FirstCar);
			Assert.Null(Quest.GetExisting<Ladder>());

			Environment.PushEnvironment(new DB.Environments.FirstCarSelect(false));
			TapActionButtonsUntil(() => OnScreen("TexturedRect page0") != null);
			Assert.Null(OnScreen("ChooseCarButton"));
			GameRun.Tap(OnScreen("TexturedRect page0"));
			GameRun.Tap(OnScreen("ChooseCarButton"));
			TapActionButtonsUntil(() => DB.Cars.Car.playerCars.Count > 0);
			Assert.Equal(DB.Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.cobalt", null, -1).model, DB.Cars.Car.playerCars[0].prefab.model);
			Assert.Null(Quest.GetExisting<FirstCar>());
			Assert.True(Quest.GetComplited(QuestID.training_FirstCar));
			Assert.NotNull(Quest.GetExisting<Ladder>());
			var script = Quest.GetExisting<GloabelTrainingScript>();
			Assert.False(script.IsRaceAvailable(GloabelTrainingScript.ActivityType.ladder));
		}

		/// <summary>
		/// The tuning training's end sets the online flag, and the garage's buttons follow the flags
		/// at once: the online button takes the finger (a disabled one lets it through).
		/// </summary>
		[Fact]
		public void TuningTrainingsEndEnablesTheOnlineButtonAtOnce()
		{
			GameRun.GarageWithFirstCar();
			Quest.AddQuest(QuestID.training_Tuning);
			Quest.GetExisting<Tuning>().Complite();
			LanteTra.UI.Element hit = Environment.current.gui.ElementAt(LanteTra.UI.GUI.ScreenToGUI(On("OnlineButton").center));
			while (hit != null && !(hit is DB.GUI.Garage.BottomBar.OnlineButton))
				hit = hit.parentNode;
			Assert.NotNull(hit);
		}

		/// <summary>
		/// The level-up training, its intro read on a first garage load: a second load points at the
		/// character button again, and that button's tap opens the character menu.
		/// </summary>
		[Fact]
		public void LevelUpTrainingLeavesTheCharacterButtonOnASecondGarageLoad()
		{
			GameRun.GarageWithFirstCar();
			Quest.AddQuest(QuestID.training_LevelUp);
			for (int load = 0; load < 2; load++)
			{
				DB.Environments.OwnerGarage.LoadGarage(null);
				GameRun.FramesUntil(() => false, 60);
				Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.OwnerGarage && GameRun.Find("CharacterButton") != null, 600));
				TapActionButtonsUntil(() => OnScreen("InfoWindow InfoWindow") != null);
				Assert.NotNull(OnScreen("InfoWindow InfoWindow"));
			}
			GameRun.Tap(GameRun.Find("CharacterButton"));
			Assert.True(GameRun.FramesUntil(() => GameRun.Find("TexturedRect menu.char.statistic.title") != null, 60));
		}

		/// <summary>The toast on screen: one drawn by the current screen's camera.</summary>
		static GameObject ShownToast()
		{
			foreach (var go in GameObject.live)
				if (go.name == "ToastMessage" && go.activeInHierarchy && Player.Host.ScreenRect(go) != null)
					return go;
			return null;
		}

		/// <summary>
		/// Toasts show one at a time: the second waits until the first's close button (at its right
		/// end) is tapped, and closing it leaves none.
		/// </summary>
		[Fact]
		public void ToastsShowOneAtATimeAndCloseOnTheirButton()
		{
			var host = GameRun.AtProfileSelect();
			// Toasts an earlier test's game left in the queue are read and closed first.
			for (int i = 0; i < 20 && ShownToast() != null; i++)
			{
				host.Tap(1240, 656);
				GameRun.FramesUntil(() => false, 30);
			}
			DB.GUI.ToastMessage.Create("first", DB.GUI.ToastIcon.quest);
			DB.GUI.ToastMessage.Create("second", DB.GUI.ToastIcon.chests);
			GameRun.FramesUntil(() => false, 30);
			GameObject first = ShownToast();
			Assert.NotNull(first);
			host.Tap(1240, 656);
			GameRun.FramesUntil(() => false, 30);
			GameObject second = ShownToast();
			Assert.True(second != null && second != first);
			host.Tap(1240, 656);
			GameRun.FramesUntil(() => false, 30);
			Assert.Null(ShownToast());
		}
	}
}
