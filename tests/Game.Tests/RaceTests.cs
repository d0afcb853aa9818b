using System.Collections.Generic;
using DB.Activty;
using DB.Progress;
using DB.Race;
using UnityEngine;
using Xunit;
using Environment = LanteTra.Environment;

namespace Game.Tests
{
	public class RaceTests : System.IDisposable
	{
		/// <summary>
		/// The game's own restart after each race test: its restart handlers drop the profile's
		/// selected and owned cars, so none of them stays selected in the next test's new profile.
		/// </summary>
		public void Dispose()
		{
			LanteTra.Application.PrepareToRestert(null);
			GameRun.FramesUntil(() => Environment.current is DB.Environments.ProfileSelect, 60);
		}

		/// <summary>
		/// A new profile's career race played on the race screen, as a person plays it: the dialogs'
		/// buttons, the pedal held down while the heating gauge is below its zone and let go above it,
		/// the pedal held in the classic start, the gear lever and the nitro button when the coaching
		/// slows time; the race runs to its end scenes and the garage follows.
		/// </summary>
		[Fact]
		public void CareerRaceRunsOnTheTapsToTheGarage()
		{
			host = GameRun.AtProfileSelect();
			GameRun.ForgetLocalProfile();
			GameRun.Tap(GameRun.Find("LocalSaveButton"));
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.Race, 60));

			var seen = new HashSet<RaceState>();
			// The pedal of the start stands where the heating's stood (the same control).
			Vector2 pedalAt = Vector2.zero;
			for (int i = 0; i < 9000 && !(Environment.current is DB.Environments.OwnerGarage); i++)
			{
				var race = DB.Race.Race.currentRace as DB.Race.Drag.Drag_Base;
				if (race != null)
					seen.Add(race.state);
				GameObject button = GameRun.Find("ActionButton");
				GameObject pedal = GameRun.Find("ThrottleControl ThrottleControl");
				GameObject lever = GameRun.Find("GearboxController_big_2 gearbox_controller_big");
				GameObject nitro = GameRun.Find("NitroController Nitro controller");
				var heatingGUI = DB.GUI.Race.Heating.TireHeating.current;
				if (heatingGUI != null)
					pedalAt = Center(heatingGUI.throttle);
				float timeScale = Environment.current.timeScale;
				if (race != null && Pedal(race, pedal != null, heatingGUI, pedalAt))
					continue;
				if (button != null)
					GameRun.Tap(button);
				else if (race != null && race.state == RaceState.inProgress && nitro != null && timeScale < 0.1f)
					GameRun.Tap(nitro.transform.GetChild(0).gameObject);
				else if (race != null && race.state == RaceState.inProgress && lever != null && timeScale < 0.5f)
				{
					// The lever's box is the screen's height, as wide as its handle; tapped low, below
					// the coaching's window.
					Rect handle = Player.Host.ScreenRect(lever.transform.GetChild(0).gameObject).Value;
					host.Tap(handle.center.x, Player.Host.ScreenHeight / 5);
				}
				else
					host.Frame();
			}

			Assert.IsType<DB.Environments.OwnerGarage>(Environment.current);
			Assert.Superset(new HashSet<RaceState> { RaceState.tireHeating, RaceState.classicStartProcess, RaceState.inProgress, RaceState.script_2, RaceState.script_3 }, seen);
			// The quest completes on the race's end: the career is begun.
			Assert.True(GameProgress.GetFlag(ProgressFlag.careerStarted));
		}

		/// <summary>
		/// A ladder race as the map's ladder window starts it, played frame by frame on the race
		/// screen's controls: the start lights run their sequence (shown by the race screen's lamps),
		/// the lever taps shift up, the nitro taps burn the player's nitro, the bot shifts by itself,
		/// and the winner is whoever the physics brought over the line first. The end screens pay the
		/// race once (the step's card too on a win) and the garage follows.
		/// </summary>
		[Fact]
		public void LadderRaceRunsToTheEndScreenAndPaysOnce()
		{
			Region region = InGarage();
			Activity_Ladder ladder = region.ladderActivity;
			var race = StartLadder(region);
			var lights = new List<SemophoreState>();
			var lampsSeen = new HashSet<string>();
			race.onSephoreChanged += s => lights.Add(s);
			int playerGear = 0, botGear = 0;

			Play(race, true, () =>
			{
				if (race.state == RaceState.inProgress)
				{
					playerGear = race.playerControllMember.physic.gearBox.gearIndex;
					botGear = race.opponentMember.physic.gearBox.gearIndex;
				}
				foreach (string lamp in new[] { "ready_1", "ready_2", "ready_3", "go" })
					if (GameRun.Find("TexturedRect " + lamp) != null)
						lampsSeen.Add(lamp);
			});

			Assert.Equal(new[] { SemophoreState.ready_1, SemophoreState.ready_2, SemophoreState.ready_3, SemophoreState.go }, lights);
			Assert.Equal(4, lampsSeen.Count);
			ProgressState player = race.playerControllMember.progress, opponent = race.opponentMember.progress;
			Assert.InRange(player.raceTime, 8f, 30f);
			Assert.InRange(opponent.raceTime, 8f, 30f);
			Assert.Equal(player.raceTime < opponent.raceTime, player.winner);
			Assert.True(playerGear >= 3 && botGear >= 3, playerGear + " " + botGear);
			Assert.True(race.playerControllMember.physic.engine.nitroNormalCharge < 1f);

			// Paid once: the race's money (and on a win the step's 500 silver card), in the garage's top bar.
			int silver = player.winner ? ladder.winMoney + 500 : ladder.looseMoney;
			Assert.Equal(silver, PlayerState.silver);
			Assert.Equal(player.winner ? ladder.winExpa : ladder.looseExpa, PlayerState.exp);
			Assert.Equal(player.winner ? 2 : 1, region.ladderActivity.currentStep);
			GameRun.FramesUntil(() => false, 60);
			Assert.Equal(silver.ToString("N", DB.GUI.Helpers.numberFormat), TopBarSilver());
		}

		/// <summary>
		/// A player who never shifts stays in first gear: the bot wins on the physics, the ladder
		/// stays on its step and the loss pays the step's loose money and experience.
		/// </summary>
		[Fact]
		public void UnshiftedLadderRaceIsLost()
		{
			Region region = InGarage();
			Activity_Ladder ladder = region.ladderActivity;
			var race = StartLadder(region);
			int playerGear = 0;

			Play(race, false, () =>
			{
				if (race.state == RaceState.inProgress)
					playerGear = race.playerControllMember.physic.gearBox.gearIndex;
			});

			Assert.False(race.playerControllMember.progress.winner);
			Assert.Equal(1, playerGear);
			Assert.Same(ladder, region.ladderActivity);
			Assert.Equal(1, ladder.currentStep);
			Assert.Equal(ladder.looseMoney, PlayerState.silver);
			Assert.Equal(ladder.looseExpa, PlayerState.exp);
		}

		/// <summary>
		/// The race screen's gap to the opponent (ProgressDefference) shows its whole metres while the
		/// bot, in a race the player never shifts, pulls 40 m and more ahead.
		/// </summary>
		[Fact]
		public void RaceGapShowsWholeMetresPastForty()
		{
			Region region = InGarage();
			var race = StartLadder(region);
			var shown = new List<string>();

			Play(race, false, () =>
			{
				if (race.state != RaceState.inProgress)
					return;
				float gap = Mathf.Abs(race.playerControllMember.physic.position.z - race.opponentMember.physic.position.z);
				if (gap < 41f || gap > 98f)
					return;
				Environment.current.gui.rootNode.EachChildren(e =>
				{
					if (e is LanteTra.UI.Label l && e.parentNode is DB.GUI.Race.ProgressDefference)
						shown.Add(l.text);
				}, true);
			});

			Assert.NotEmpty(shown);
			Assert.All(shown, text => Assert.Matches("^(4[0-9]|[5-9][0-9])м$", text));
		}

		/// <summary>
		/// Expert start: the launch button held through the lights and let go on green starts the
		/// race: the player's car waits in neutral while held, then takes first gear and leaves.
		/// </summary>
		[Fact]
		public void ExpertLaunchLiftedOnGreenStartsTheRace()
		{
			Vector2 launch;
			var race = LaunchReady(RaceType.expert_drag, out launch);
			var car = race.playerControllMember.physic;
			host.Down(launch.x, launch.y);
			Assert.True(GameRun.FramesUntil(() => race.semophoreState == SemophoreState.go, 300));
			Assert.Equal(0, car.gearBox.gearIndex);
			host.Up();
			GameRun.FramesUntil(() => false, 30);

			Assert.Equal(RaceState.inProgress, race.state);
			Assert.True(car.gearBox.gearIndex >= 1);
			Assert.True(car.velocity.z > 1f, car.velocity.z.ToString());
		}

		/// <summary>
		/// Expert start: the launch button let go before green is a false start. The first one is
		/// forgiven (red lamp, the start runs again), the second ends the race as a loss and the end
		/// screens follow.
		/// </summary>
		[Fact]
		public void SecondFalseStartLosesTheExpertRace()
		{
			Vector2 launch;
			var race = LaunchReady(RaceType.expert_drag, out launch);
			var states = new List<RaceState>();
			race.onStateChanged += (past, current, handled) => states.Add(current);
			bool redLamp = false;

			for (int falseStarts = 0; falseStarts < 2; falseStarts++)
			{
				Assert.True(GameRun.FramesUntil(() => race.state == RaceState.classicStartProcess && race.semophoreState == SemophoreState.waitLaunch, 3000), race.state + " " + race.semophoreState);
				host.Down(launch.x, launch.y);
				Assert.True(GameRun.FramesUntil(() => race.semophoreState == SemophoreState.ready_2, 150));
				host.Up();
				Assert.Equal(RaceState.folstart, race.state);
				redLamp |= GameRun.Find("TexturedRect folstart") != null;
				// The forgiven one: the start runs again after the fade.
				if (falseStarts == 0)
					Assert.True(GameRun.FramesUntil(() => race.state == RaceState.classicStartProcess, 150));
			}
			Assert.True(GameRun.FramesUntil(() => race.state == RaceState.ended, 150));

			Assert.True(redLamp);
			Assert.DoesNotContain(RaceState.inProgress, states);
			Assert.False(race.playerControllMember.progress.winner);
			Assert.Equal(1, Region.Get(0).ladderActivity.currentStep);
			Assert.True(GameRun.FramesUntil(() => GameRun.Find("Rect ResultWindow") != null, 300));
		}

		/// <summary>
		/// Roll-on start: the cars roll in frozen time until the launch button is held; the lights run
		/// while it is held, and the finger let go on green opens the throttle.
		/// </summary>
		[Fact]
		public void RollonLaunchLiftedOnGreenOpensTheThrottle()
		{
			Vector2 launch;
			var race = LaunchReady(RaceType.rollon_drag, out launch);
			host.Down(launch.x, launch.y);
			Assert.True(GameRun.FramesUntil(() => race.state == RaceState.inProgress, 300));
			Assert.Equal(0f, race.playerControllMember.physic.control.throttle);
			host.Up();
			host.Frame();

			Assert.Equal(RaceState.inProgress, race.state);
			Assert.Equal(1f, race.playerControllMember.physic.control.throttle);
		}

		/// <summary>
		/// A lost random race and a won ladder race count in the statistics (bound to the race end's
		/// event), and the saved profile loads the counts back after a new start.
		/// </summary>
		[Fact]
		public void WonAndLostRacesCountInTheSavedStatistics()
		{
			Region region = InGarage();
			region.StartRandomAcivity(region.randomActivityList[0], new DB.Boosters.Booster[2]);
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.Race, 30));
			Play(DB.Race.Race.currentRace as DB.Race.Drag.Drag_Base, false, null);
			// The bot's reactions are drawn at random: with this seed the shifted race is a win.
			Random.InitState(1);
			Play(StartLadder(region), true, null);
			Assert.Equal(1, Statistics.race.common_win);
			Assert.Equal(1, Statistics.race.common_lose);
			Assert.Equal(804, Statistics.race.common_distance);
			Assert.Equal(1, Statistics.race.race_random);
			float best = Statistics.race.common_best;
			Assert.InRange(best, 8f, 30f);
			GameProgress.ImmediatelySave();

			LanteTra.Application.PrepareToRestert(null);
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.ProfileSelect, 60));
			GameRun.ActivateProfile(profile);
			Assert.Equal(1, Statistics.race.common_win);
			Assert.Equal(1, Statistics.race.common_lose);
			Assert.Equal(804, Statistics.race.common_distance);
			Assert.Equal(1, Statistics.race.race_random);
			Assert.Equal(best, Statistics.race.common_best, 3);
		}

		/// <summary>
		/// Region A's boss as the training brings it: the fourth upgrade adds the boss training, the
		/// map's boss window starts the race, and the win at its end screens opens region D, the
		/// boosters and the free chest at once, and the free chest's training: in the garage its hint
		/// shows, the chest pays the training's fixed rewards and the dialog leads to the map, where the
		/// beaten boss shows.
		/// </summary>
		[Fact]
		public void FirstBossWinOpensTheFreeChestTraining()
		{
			Region region = InGarage();
			DB.Progress.Quests.Quest.AddQuest(DB.Progress.Quests.QuestID.training_GlobalScript);
			region.ladderActivity.RaceEnded(true);
			region.ladderActivity.RaceEnded(true);
			var car = DB.Cars.Car.selected;
			car.InstallUpgrade(System.Array.FindIndex(car.prefab.GetUpgradesList(), u => u.id == 4));
			Environment.PushEnvironment(new DB.Environments.MapViewNew());
			GameRun.FramesUntil(() => false, 120);
			GameRun.Tap(GameRun.Find("BossActivityIcon").transform.GetChild(0).gameObject);
			GameRun.FramesUntil(() => false, 60);
			// The bot's reactions are drawn at random: with this seed the race is a win.
			Random.InitState(1);
			GameRun.Tap(GameRun.Find("BeginRaceButton startButton"));
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.Race, 60));
			Play(DB.Race.Race.currentRace as DB.Race.Drag.Drag_Base, true, null, typeof(DB.Environments.MapViewNew));
			Assert.Equal(4, Region.regionsOpened);
			Assert.True(GameProgress.GetFlag(ProgressFlag.boostersUseAvailable) && GameProgress.GetFlag(ProgressFlag.freeChestAvailable));

			Environment.PopEnvironment();
			Assert.True(GameRun.FramesUntil(() => GameRun.Find("InfoWindow InfoWindow") != null, 300));
			int silver = PlayerState.silver, gold = PlayerState.gold;
			GameRun.Tap(GameRun.Find("FreeChest").transform.GetChild(0).gameObject);
			for (int i = 0; i < 40 && !(Environment.current is DB.Environments.MapViewNew); i++)
			{
				GameRun.FramesUntil(() => false, 30);
				if (Shown("ActionButton") != null)
					GameRun.Tap(Shown("ActionButton"));
				else
					host.Tap(640, 100);
			}
			Assert.Equal(3500, PlayerState.silver - silver);
			Assert.Equal(25, PlayerState.gold - gold);
			Assert.True(GameRun.FramesUntil(() => GameRun.Find("BossActivityIcon") != null, 120));
			Assert.NotNull(DB.Progress.Quests.Quest.GetExisting(DB.Progress.Quests.QuestID.training_FirstBoss_2));
			// Back in the garage its dialog ends closing, before the next test's restart takes the screens down.
			Environment.PopEnvironment();
			GameRun.FramesUntil(() => Environment.current is DB.Environments.OwnerGarage, 300);
		}

		/// <summary>
		/// Region A's first expert random race is the coached quest race, started from the map as its
		/// window's start button does; it replaces the map. Played through its intro dialog and launch
		/// to a win, its card screen deals the cards (the first random races' quest plants a resource
		/// card, with a small icon), a card opens and Next leads to the garage.
		/// </summary>
		[Fact]
		public void FirstExpertRaceDealsItsCardsAfterReplacingTheMap()
		{
			Region region = InGarage();
			// The race's draws (the opponent, the bot's reactions) are random: with this seed it is won.
			Random.InitState(3);
			DB.Progress.Quests.Quest.AddQuest(DB.Progress.Quests.QuestID.region_1_RandomWin_1);
			Environment.PushEnvironment(new DB.Environments.MapViewNew());
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.MapViewNew, 30));
			Activity_Random activity = region.randomActivityList[0];
			activity.raceDefinition = RaceDefinition.expert_402;
			region.StartRandomAcivity(activity, new DB.Boosters.Booster[2]);
			var race = Assert.IsType<DB.Race.Drag.Drag_Quest>(DB.Race.Race.currentRace);
			bool cardOpened = false;

			Play(race, true, () => cardOpened |= Shown("BigCard BigCard") != null && Shown("ButtonNext") != null);

			Assert.True(race.playerControllMember.progress.winner);
			Assert.True(cardOpened);
		}

		/// <summary>
		/// The boosters job through its windows: the ladder window's car slot opens the booster
		/// picker, where a booster is chosen and then its neighbour, each by a tap at its tile's middle;
		/// a tap at the middle of the OK button confirms, the slot shows its icon, and the race the
		/// window starts uses the last chosen (one of its three is spent, the other booster none).
		/// </summary>
		[Fact]
		public void BoosterChosenInTheBeginWindowIsSpentByTheRace()
		{
			InGarage();
			GameProgress.SetFlag(ProgressFlag.boostersUseAvailable);
			DB.Boosters.Booster.AddBooster(DB.Boosters.BoosterId.car_sport_fuel_T1, 3);
			DB.Boosters.Booster.AddBooster(DB.Boosters.BoosterId.car_nitro_capacity_T1, 3);
			var booster = DB.Boosters.Booster.GetBooster(DB.Boosters.BoosterId.car_nitro_capacity_T1);
			Environment.PushEnvironment(new DB.Environments.MapViewNew());
			GameRun.FramesUntil(() => false, 120);
			GameRun.Tap(GameRun.Find("LadderActivityIcon").transform.GetChild(0).gameObject);
			GameRun.FramesUntil(() => false, 60);
			GameRun.Tap(GameRun.Find("BoosterSlot"));
			GameRun.FramesUntil(() => false, 30);
			// The sport fuel (tile 1), then its neighbour, each tapped at its middle.
			GameRun.Tap(DB.GUI.CityMap.BoosterSelectWindow.current.boostersIcons[1].gameObject);
			GameRun.FramesUntil(() => false, 30);
			GameRun.Tap(DB.GUI.CityMap.BoosterSelectWindow.current.boostersIcons[2].gameObject);
			GameRun.Tap(GameRun.Find("OkButton"));
			GameRun.FramesUntil(() => false, 30);
			// The slot shows the chosen booster's icon (its third child), sized in screen heights.
			Assert.True(Player.Host.ScreenRect(GameRun.Find("BoosterSlot").transform.GetChild(2).gameObject).Value.width >= 1);
			GameRun.Tap(GameRun.Find("BeginRaceButton startButton"));
			// The race takes it as it begins, after its loading.
			GameRun.FramesUntil(() => booster.count < 3, 300);
			Assert.Equal(2, booster.count);
			Assert.Equal(3, DB.Boosters.Booster.GetBooster(DB.Boosters.BoosterId.car_sport_fuel_T1).count);
		}

		static Player.Host host;
		static string profile;

		/// <summary>A new game with a first car, in the garage, where the map's ladder window starts its race.</summary>
		static Region InGarage()
		{
			host = GameRun.AtProfileSelect();
			profile = GameRun.NewProfile();
			var car = new DB.Cars.Car(DB.Cars.CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.nissan240", null, -1), Environment.current);
			DB.Cars.Car.AddToOwning(car);
			car.Remove();
			DB.Environments.OwnerGarage.LoadGarage(null);
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.OwnerGarage, 60));
			return Region.Get(0);
		}

		/// <summary>The ladder window's start action (boosters none): the race environment is pushed over the garage.</summary>
		static DB.Race.Drag.Drag_Base StartLadder(Region region)
		{
			region.StartLadderAcivity(region.ladderActivity, new DB.Boosters.Booster[2]);
			var race = DB.Race.Race.currentRace as DB.Race.Drag.Drag_Base;
			Assert.NotNull(race);
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.Race, 30));
			return race;
		}

		/// <summary>
		/// The pedal held through the Player's down and up: down while the heating gauge is below its
		/// zone, up above it, down through the classic start; let go when the pedal is gone. False when
		/// the finger has nothing to do there (the frame is left to the caller).
		/// </summary>
		static bool Pedal(DB.Race.Drag.Drag_Base race, bool shown, DB.GUI.Race.Heating.TireHeating heatingGUI, Vector2 at)
		{
			bool heating = shown && race.state == RaceState.tireHeating && heatingGUI != null;
			bool press = heating ? race.heating.currentRatio < race.heating.optimalRation : shown && race.state == RaceState.classicStartProcess;
			bool down = UnityEngine.Input.touchCount > 0;
			if (!heating && !press && !down)
				return false;
			if (press && !down)
				host.Down(at.x, at.y);
			else if (!press && down)
				host.Up();
			else
				host.Frame();
			return true;
		}

		/// <summary>
		/// A ladder race of that start from the garage, the expert one's heating skipped by its button,
		/// until the lights wait for the launch button; its middle in screen pixels.
		/// </summary>
		static DB.Race.Drag.Drag_Base LaunchReady(RaceType type, out Vector2 launch)
		{
			Region region = InGarage();
			region.ladderActivity.raceDefinition = new RaceDefinition(type, RaceLength.quarter);
			var race = StartLadder(region);
			if (type == RaceType.expert_drag)
			{
				Assert.True(GameRun.FramesUntil(() => race.state == RaceState.tireHeating && Named("SkipButton") != null, 300));
				// (once the loading screen over it has faded)
				GameRun.FramesUntil(() => false, 20);
				GameRun.Tap(Named("SkipButton"));
			}
			Assert.True(GameRun.FramesUntil(() => (race.semophoreState == SemophoreState.waitLaunch || race.state == RaceState.rollonStartProcess && Environment.current.timeScale < 0.04f)
				&& GameRun.Find("LaunchControl LaunchControl") != null, 3000), race.state + " " + race.semophoreState);
			launch = Player.Host.ScreenRect(GameRun.Find("LaunchControl LaunchControl").transform.GetChild(0).gameObject).Value.center;
			return race;
		}

		/// <summary>
		/// Plays the race by taps on its screen until the screen it left (the garage unless given) is
		/// back: dialogs are read and closed; the pedal follows the heating gauge and is held in the
		/// classic start, the launch button through the lights of an expert start; in the race the
		/// lever is tapped at each best shifting point (when shift) and nitro every few frames; the end
		/// screens are tapped on, a card of a card screen first.
		/// </summary>
		static void Play(DB.Race.Drag.Drag_Base race, bool shift, System.Action eachFrame, System.Type back = null)
		{
			back = back ?? typeof(DB.Environments.OwnerGarage);
			Vector2 pedalAt = Vector2.zero;
			for (int i = 0; i < 6000 && !back.IsInstanceOfType(Environment.current); i++)
			{
				eachFrame?.Invoke();
				GameObject dialog = Shown("ActionButton");
				GameObject launch = Shown("LaunchControl LaunchControl");
				if (dialog != null)
				{
					GameRun.Tap(dialog);
					continue;
				}
				if (launch != null && race.semophoreState != SemophoreState.go)
				{
					Vector2 at = Player.Host.ScreenRect(launch.transform.GetChild(0).gameObject).Value.center;
					if (race.semophoreState == SemophoreState.waitLaunch && UnityEngine.Input.touchCount == 0)
						host.Down(at.x, at.y);
					else
						host.Frame();
					continue;
				}
				GameObject pedal = GameRun.Find("ThrottleControl ThrottleControl");
				GameObject lever = GameRun.Find("GearboxController_big_2 gearbox_controller_big");
				GameObject nitro = GameRun.Find("NitroController Nitro controller");
				var heatingGUI = DB.GUI.Race.Heating.TireHeating.current;
				if (heatingGUI != null)
					pedalAt = Center(heatingGUI.throttle);
				if (Pedal(race, pedal != null, heatingGUI, pedalAt))
					continue;
				if (race.state == RaceState.inProgress && shift && lever != null && race.playerControllMember.physic.gearBox.shiftingPhase == DB.Physic.Car.ShiftingState.best)
				{
					Rect handle = Player.Host.ScreenRect(lever.transform.GetChild(0).gameObject).Value;
					host.Tap(handle.center.x, Player.Host.ScreenHeight / 5);
				}
				else if (race.state == RaceState.inProgress && nitro != null && i % 3 == 0)
					GameRun.Tap(nitro.transform.GetChild(0).gameObject);
				else if (race.state == RaceState.ended && GameRun.Find("ButtonNext") != null)
					GameRun.Tap(GameRun.Find("ButtonNext"));
				else if (race.state == RaceState.ended && Shown("BigCard BigCard") != null && i % 30 == 0)
					GameRun.Tap(Shown("BigCard BigCard"));
				else if (race.state == RaceState.ended && i % 30 == 0)
					host.Tap(Player.Host.ScreenWidth / 2, 100);
				else
					host.Frame();
			}
			Assert.IsType(back, Environment.current);
		}

		/// <summary>The first active object of that name on the current screen (not one an earlier test's screen left).</summary>
		static GameObject Shown(string name, Transform node = null)
		{
			node = node ?? Environment.current.gui.gameObject.transform;
			if (!node.gameObject.activeSelf || node.gameObject.name == name)
				return node.gameObject.activeSelf ? node.gameObject : null;
			GameObject found = null;
			for (int i = 0; i < node.childCount && found == null; i++)
				found = Shown(name, node.GetChild(i));
			return found;
		}

		static GameObject Named(string prefix)
		{
			foreach (var go in GameObject.live)
				if (go.name.StartsWith(prefix) && go.activeInHierarchy)
					return go;
			return null;
		}

		static string TopBarSilver()
		{
			string text = null;
			Environment.current.gui.rootNode.EachChildren(e => { if (e is LanteTra.UI.Label l && e.name == "silver" && e.realVisible) text = l.text; }, true);
			return text;
		}

		/// <summary>The middle of a laid out element in screen pixels (origin bottom-left).</summary>
		static Vector2 Center(LanteTra.UI.Element element)
		{
			return new Vector2(element.v2Position.x + element.v2Size.x / 2, Player.Host.ScreenHeight - (element.v2Position.y + element.v2Size.y / 2));
		}
	}
}
