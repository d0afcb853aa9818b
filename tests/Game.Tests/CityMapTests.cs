using System.Collections.Generic;
using DB.Activty;
using DB.Progress;
using LanteTra;
using Xunit;
using Environment = LanteTra.Environment;

namespace Game.Tests
{
	public class CityMapTests
	{
		static Player.Host host;

		/// <summary>
		/// A new game as the program begins one: the start-up runs to the profile screen, the player
		/// signs in locally (the social stand-in the garage reads comes up there) and a profile with
		/// no save is activated (ProfileMeneger parses an empty progress). A profile folder of its
		/// own each time, unless a test reloads one.
		/// </summary>
		static Region NewGame(string profile = null)
		{
			// Screens another test left are taken down there, and the start-up runs again.
			host = GameRun.AtProfileSelect();
			bool signedIn = false;
			DB.AuthenticationManager.Local_Auth(result => signedIn = true);
			Assert.True(GameRun.FramesUntil(() => signedIn, 30));
			GameRun.ActivateProfile(profile ?? System.Guid.NewGuid().ToString("N"));
			return Region.Get(0);
		}

		[Fact]
		public void LadderWinMovesToTheNextStep()
		{
			Region region = NewGame();
			Activity_Ladder first = region.ladderActivity;
			Assert.Equal(1, first.currentStep);
			Assert.Equal(5, first.totalLength);
			Assert.Equal("Max", first.opponent.name);

			first.RaceEnded(false);
			Assert.Same(first, region.ladderActivity);

			first.RaceEnded(true);
			Activity_Ladder second = region.ladderActivity;
			Assert.True(first.complited);
			Assert.Equal(2, second.currentStep);
			Assert.Equal("Denis", second.opponent.name);
			Assert.Equal(1000, second.winMoney);
			Assert.Equal(1, region.currentLadderLevel);
		}

		[Fact]
		public void LadderStepIsKeptInTheSave()
		{
			string profile = System.Guid.NewGuid().ToString("N");
			Region region = NewGame(profile);
			region.ladderActivity.RaceEnded(true);
			region.ladderActivity.RaceEnded(true);
			GameProgress.ImmediatelySave();

			region = NewGame(profile);
			Assert.Equal(2, region.currentLadderLevel);
			Assert.Equal(3, region.ladderActivity.currentStep);
			Assert.Equal("Oleg", region.ladderActivity.opponent.name);
		}

		[Fact]
		public void LastLadderWinCompletesTheLadder()
		{
			Region region = NewGame();
			for (int i = 0; i < 5; i++)
				region.ladderActivity.RaceEnded(true);
			Assert.True(region.ladderActivity.complited);
			Assert.Equal(5, region.currentLadderLevel);
		}

		[Fact]
		public void LockedBossDoesNotStartARace()
		{
			Region region = NewGame();
			DB.Race.Race lastRace = DB.Race.Race.currentRace;
			region.StartBossActivity(region.bossActivity, new DB.Boosters.Booster[0]);
			host.Frame();
			Assert.Same(lastRace, DB.Race.Race.currentRace);
			Assert.IsType<DB.Environments.ProfileSelect>(Environment.current);
		}

		[Fact]
		public void RandomRewardIsDrawnFromTheTable()
		{
			Region region = NewGame();
			Assert.Equal(2, region.randomActivityList.Length);
			var drawn = new HashSet<string>();
			for (int i = 0; i < 50; i++)
			{
				region.RerollRandomActivity();
				foreach (Activity_Random activity in region.randomActivityList)
				{
					// Three cards, as the random race's card screen deals them.
					Assert.Equal(3, activity.rewards.Length);
					foreach (var reward in activity.rewards)
						drawn.Add(reward.type + ":" + reward.count);
				}
			}
			// Ladder level 0: the gold entry asks for one ladder win.
			Assert.Equal(new HashSet<string> { "silver:300", "fuel:1" }, drawn);

			region.ladderActivity.RaceEnded(true);
			for (int i = 0; i < 100 && !drawn.Contains("gold:3"); i++)
			{
				region.RerollRandomActivity();
				foreach (Activity_Random activity in region.randomActivityList)
					drawn.Add(activity.rewards[0].type + ":" + activity.rewards[0].count);
			}
			Assert.Contains("gold:3", drawn);
		}

		[Fact]
		public void RandomActivityKeepsItsRewardInTheSave()
		{
			string profile = System.Guid.NewGuid().ToString("N");
			Region region = NewGame(profile);
			for (int round = 0; round < 5; round++)
			{
				region.RerollRandomActivity();
				string before = Describe(region.randomActivityList);
				GameProgress.ImmediatelySave();
				region = NewGame(profile);
				Assert.Equal(before, Describe(region.randomActivityList));
			}
			// The first random races' quest plants a tank card in each; a new start keeps it.
			DB.Progress.Quests.Quest.AddQuest(DB.Progress.Quests.QuestID.region_1_RandomWin_1);
			GameProgress.ImmediatelySave();
			region = NewGame(profile);
			foreach (Activity_Random activity in region.randomActivityList)
				Assert.Contains(activity.rewards, r => r is DB.Progress.Rewards.Resources && ((DB.Progress.Rewards.Resources)r).resource == DB.ResourceID.tank);
		}

		/// <summary>
		/// Region D's definition: its ladder and boss, three random races of its drag, expert and
		/// roll-on types on the maps Region_D gives each, against its class D car, which alone may
		/// enter.
		/// </summary>
		[Fact]
		public void RegionDDefinitionGivesItsRaces()
		{
			NewGame();
			Region region = Region.Get(3);
			Assert.Equal(5, region.ladderActivity.totalLength);
			Assert.Equal("Viktor", region.ladderActivity.opponent.name);
			Assert.Equal(2, region.GetBossRequiredLadderLevel());
			Assert.Equal(3, region.randomActivityList.Length);
			var types = new HashSet<DB.Activty.RaceType>();
			for (int i = 0; i < 30; i++)
			{
				region.RerollRandomActivity();
				foreach (Activity_Random activity in region.randomActivityList)
				{
					types.Add(activity.raceDefinition.type);
					Assert.Equal("carsInstance/dealer/d.porsche", activity.opponentCar.path);
					if (activity.raceDefinition.type == DB.Activty.RaceType.rollon_drag)
						Assert.Equal(DB.Race.MapID.region_1_Illegal, activity.map);
					Assert.Equal(3, activity.rewards.Length);
				}
			}
			Assert.Equal(new HashSet<DB.Activty.RaceType> { DB.Activty.RaceType.drag, DB.Activty.RaceType.expert_drag, DB.Activty.RaceType.rollon_drag }, types);

			var classD = new DB.Cars.Car(DB.Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/d.porsche", null, -1), Environment.current);
			var classA = new DB.Cars.Car(DB.Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.nissan240", null, -1), Environment.current);
			Assert.True(region.CheckCarAvailable(classD, region.randomActivityList[0]));
			Assert.False(region.CheckCarAvailable(classA, region.randomActivityList[0]));
			classD.Remove();
			classA.Remove();
		}

		static string Describe(Activity_Random[] activities)
		{
			var text = new System.Text.StringBuilder();
			foreach (Activity_Random activity in activities)
				text.Append(activity.opponent.name).Append(' ').Append(activity.rewards[0].type).Append(':').Append(activity.rewards[0].count).Append(' ').Append(activity.winMoney).Append(';');
			return text.ToString();
		}

		/// <summary>
		/// A new game with a first car in the garage and the race button open (as the first-race quest
		/// leaves it), then the race button tapped: the city map over the garage.
		/// </summary>
		static Region OpenMap()
		{
			Region region = NewGame();
			var car = new DB.Cars.Car(DB.Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.nissan240", null, -1), Environment.current);
			DB.Cars.Car.AddToOwning(car);
			car.Remove();
			GameProgress.SetFlag(ProgressFlag.partition_available_race);
			DB.Environments.OwnerGarage.LoadGarage(null);
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.OwnerGarage, 60), "current: " + Environment.current);
			// The garage's bottom bar slides in before its buttons take taps.
			GameRun.FramesUntil(() => false, 150);
			GameRun.Tap(GameRun.Find("RaceButton"));
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.MapViewNew && DB.GUI.Controllers.MapView.current.currentIconList.Count > 0, 90));
			GameRun.FramesUntil(() => false, 30);
			return region;
		}

		/// <summary>Taps the middle of the map's icon of that kind (icons are laid out boxes, their art may be blank).</summary>
		static void TapIcon<T>() where T : DB.GUI.CityMap.ActivitiIcon
		{
			var icon = DB.GUI.Controllers.MapView.current.currentIconList.Find(i => i is T);
			host.Tap(icon.v2Position.x + icon.v2Size.x / 2, Player.Host.ScreenHeight - (icon.v2Position.y + icon.v2Size.y / 2));
			GameRun.FramesUntil(() => false, 30);
		}

		static List<string> VisibleLabels(LanteTra.UI.Element root)
		{
			var texts = new List<string>();
			root.EachChildren(e => { if (e is LanteTra.UI.Label label && e.realVisible) texts.Add(label.text); }, true);
			return texts;
		}

		[Fact]
		public void RaceButtonOpensTheMapWithTheRegionsActivitiesAndBackReturns()
		{
			OpenMap();
			var names = new List<string>();
			ForEachInMap(go => { if (go.name.EndsWith("ActivityIcon")) names.Add(go.name); });
			names.Sort();
			Assert.Equal(new[] { "BossActivityIcon", "EventActivityIcon", "LadderActivityIcon", "RandomActivityIcon", "RandomActivityIcon" }, names);
			// Each icon's pin stands on the screen point of its activity's place on the map.
			UnityEngine.Camera camera = ((DB.Environments.MapViewNew)Environment.current).mapViewCamera.camera.unityCamera;
			foreach (var icon in DB.GUI.Controllers.MapView.current.currentIconList)
			{
				UnityEngine.Vector3 point = camera.WorldToScreenPoint(new UnityEngine.Vector3(icon.activity.mapPosition.x, 0, icon.activity.mapPosition.y));
				UnityEngine.Vector2 pin = icon.v2Position + UnityEngine.Vector2.Scale(icon.v2Size, icon.iconPerspectiveSenterOffset);
				Assert.True(UnityEngine.Vector2.Distance(pin, new UnityEngine.Vector2(point.x, camera.pixelHeight - point.y)) < 1, icon + " at " + pin);
			}

			host.Back();
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.OwnerGarage, 30));
		}

		/// <summary>
		/// With region D open, a swipe on the map passes over the regions this version doesn't build
		/// and shows region D's activities at their places under its camera; a swipe back returns.
		/// </summary>
		[Fact]
		public void SwipeReachesRegionDAndBack()
		{
			SwipeToRegionD();
			Region regionD = Region.Get(3);
			var icons = DB.GUI.Controllers.MapView.current.currentIconList;
			Assert.Contains(icons, i => i.activity == regionD.ladderActivity);
			Assert.Equal(3, icons.FindAll(i => i is DB.GUI.CityMap.RandomActivityIcon).Count);
			AssertIconsOnScreen(icons);

			host.Swipe(new UnityEngine.Vector2(300, 300), new UnityEngine.Vector2(700, 300));
			GameRun.FramesUntil(() => false, 40);
			Assert.Equal(0, Region.currentRegion);
		}

		/// <summary>
		/// The map left on region D opens there again: its camera stands at region D's place, so its
		/// activities' icons are on the screen.
		/// </summary>
		[Fact]
		public void MapReopensOnTheRegionLeftUnderItsCamera()
		{
			SwipeToRegionD();
			host.Back();
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.OwnerGarage, 30));
			GameRun.FramesUntil(() => false, 30);

			GameRun.Tap(GameRun.Find("RaceButton"));
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.MapViewNew && DB.GUI.Controllers.MapView.current.currentIconList.Count > 0, 90));
			GameRun.FramesUntil(() => false, 30);
			var icons = DB.GUI.Controllers.MapView.current.currentIconList;
			Assert.Contains(icons, i => i.activity == Region.Get(3).ladderActivity);
			AssertIconsOnScreen(icons);
		}

		/// <summary>The map opened with region D open, swiped from region A to region D.</summary>
		static void SwipeToRegionD()
		{
			OpenMap();
			Region.OpenRegion(4);
			host.Swipe(new UnityEngine.Vector2(1100, 300), new UnityEngine.Vector2(700, 300));
			GameRun.FramesUntil(() => false, 40);
			Assert.Equal(3, Region.currentRegion);
		}

		/// <summary>Each of the map's icons stands within the screen's width.</summary>
		static void AssertIconsOnScreen(List<DB.GUI.CityMap.ActivitiIcon> icons)
		{
			foreach (var icon in icons)
				Assert.True(icon.v2Position.x > 0 && icon.v2Position.x < Player.Host.ScreenWidth, icon + " at " + icon.v2Position);
		}

		[Fact]
		public void LadderIconOpensItsRaceWindowWithRewardAndFuelCost()
		{
			OpenMap();
			TapIcon<DB.GUI.CityMap.LadderActivityIcon>();
			GameObjectShown("BeginLadderRaceWindow");
			// The window's content comes in after its opening animation.
			Assert.True(GameRun.FramesUntil(() => InMap("BeginRaceButton startButton") != null, 60));
			LanteTra.UI.Element window = null, startButton = null;
			DB.GUI.Controllers.MapView.current.rootNode.EachChildren(e =>
			{
				if (e is DB.GUI.CityMap.BeginLadderRaceWindow) window = e;
				if (e is DB.GUI.CityMap.BeginRaceButton) startButton = e;
			}, true);
			List<string> labels = VisibleLabels(window);
			Assert.Contains("x500", labels);	// the step's reward card (500 silver)
			Assert.Contains("800", labels);		// win money
			Assert.Contains("40", labels);		// win experience
			Assert.Contains("1", VisibleLabels(startButton));	// fuel cost
		}

		[Fact]
		public void LockedBossTellsWhyAndOpensAfterTheLadderWins()
		{
			Region region = OpenMap();
			TapIcon<DB.GUI.CityMap.BossActivityIcon>();
			GameObjectShown("MessageBox");
			Assert.Null(InMap("BeginBossRaceWindows"));
			GameRun.Tap(InMap("NotificationButtonBlue"));	// OK
			Assert.True(GameRun.FramesUntil(() => InMap("MessageBox") == null, 60));
			Assert.IsType<DB.Environments.MapViewNew>(Environment.current);

			region.ladderActivity.RaceEnded(true);
			region.ladderActivity.RaceEnded(true);
			TapIcon<DB.GUI.CityMap.BossActivityIcon>();
			GameObjectShown("BeginBossRaceWindows");
		}

		[Fact]
		public void LadderStartPushesTheRaceOfThatActivity()
		{
			Region region = OpenMap();
			int fuel = PlayerState.fuel;
			TapIcon<DB.GUI.CityMap.LadderActivityIcon>();
			Assert.True(GameRun.FramesUntil(() => InMap("BeginRaceButton startButton") != null, 60));
			GameRun.Tap(InMap("BeginRaceButton startButton"));
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.Races.Drag, 10));
			Assert.IsType<DB.Race.Drag.Drag_Ladder>(DB.Race.Race.currentRace);
			Assert.Same(region.ladderActivity, DB.Race.Race.currentRace.activity);
			Assert.Equal(region.ladderActivity.map, DB.Race.Race.currentRace.raceMap.mapID);
			Assert.Equal(fuel - 1, PlayerState.fuel);
		}

		/// <summary>
		/// The map back from a screen pushed over it (as a race is) raises the complete state that its
		/// opening raised, which the ladder training's ending dialog waits for.
		/// </summary>
		[Fact]
		public void ReturnToTheMapRaisesItsCompleteStateAgain()
		{
			OpenMap();
			Environment map = Environment.current;
			int complete = 0;
			System.Action<DB.Events.Environment_StateChanged> count = e => { if (e.environment == map && e.state == WindowState.complite) complete++; };
			DB.Events.Manager.onEnvironmentStateChanged += count;
			try
			{
				Environment.PushEnvironment(new Environment());
				GameRun.FramesUntil(() => false, 2);
				Environment.PopEnvironment();
				Assert.True(GameRun.FramesUntil(() => Environment.current == map, 5));
				Assert.Equal(1, complete);
			}
			finally
			{
				DB.Events.Manager.onEnvironmentStateChanged -= count;
			}
		}

		/// <summary>
		/// The first event's training from the map: the 5th ladder win (won while a race stands over
		/// the map) adds it, and back on the map, its intro dialog closed, the event icon opens the
		/// training's swap window.
		/// </summary>
		[Fact]
		public void FifthLadderWinOffersTheFirstEventsSwapBackOnTheMap()
		{
			Region region = OpenMap();
			DB.Progress.Quests.Quest.AddQuest(DB.Progress.Quests.QuestID.training_GlobalScript);
			for (int i = 0; i < 4; i++)
				region.ladderActivity.RaceEnded(true);
			Environment.PushEnvironment(new Environment());
			GameRun.FramesUntil(() => false, 2);
			region.ladderActivity.RaceEnded(true);
			Environment.PopEnvironment();
			Assert.True(GameRun.FramesUntil(() => InMap("ActionButton") != null, 120));
			GameRun.Tap(InMap("ActionButton"));
			GameRun.FramesUntil(() => false, 30);
			TapIcon<DB.GUI.CityMap.EventActivityIcon>();
			GameObjectShown("SwapWindow");
		}

		[Fact]
		public void StartWithoutFuelOpensTheFuelWindowAndNoRace()
		{
			OpenMap();
			PlayerState.DecrementFuel(PlayerState.fuel, null);
			TapIcon<DB.GUI.CityMap.LadderActivityIcon>();
			Assert.True(GameRun.FramesUntil(() => InMap("BeginRaceButton startButton") != null, 60));
			GameRun.Tap(InMap("BeginRaceButton startButton"));
			GameRun.FramesUntil(() => false, 30);
			GameObjectShown("FuelWindow");
			Assert.IsType<DB.Environments.MapViewNew>(Environment.current);
			Assert.Equal(0, PlayerState.fuel);
		}

		static void GameObjectShown(string name)
		{
			Assert.True(InMap(name) != null, name + " is not shown on the map");
		}

		/// <summary>The active GameObjects of the map's GUI (what `tree` prints under MapView).</summary>
		static void ForEachInMap(System.Action<UnityEngine.GameObject> action)
		{
			var stack = new Stack<UnityEngine.Transform>();
			stack.Push(DB.GUI.Controllers.MapView.current.gameObject.transform);
			while (stack.Count > 0)
			{
				UnityEngine.Transform t = stack.Pop();
				if (!t.gameObject.activeSelf)
					continue;
				action(t.gameObject);
				for (int i = 0; i < t.childCount; i++)
					stack.Push(t.GetChild(i));
			}
		}

		static UnityEngine.GameObject InMap(string name)
		{
			UnityEngine.GameObject found = null;
			ForEachInMap(go => { if (found == null && go.name == name) found = go; });
			return found;
		}
	}
}
