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
		/// signs in locally, and a profile with no save is activated (ProfileMeneger parses an empty
		/// progress). A profile folder of its own each call, so every test begins fresh.
		/// </summary>
		static Region NewGame(string profile = null)
		{
			if (host == null)
			{
				host = new Player.Host();
				host.Start();
				for (int i = 0; i < 30 && !(Environment.current is DB.Environments.ProfileSelect); i++)
					host.Frame();
			}
			// The local sign-in of the profile screen, with a profile folder of the test's own.
			DB.AuthResult? signedIn = null;
			DB.AuthenticationManager.Local_Auth(result => signedIn = result);
			for (int i = 0; i < 30 && signedIn == null; i++)
				host.Frame();
			Assert.True(signedIn.HasValue);
			DB.AuthResult auth = signedIn.Value;
			auth.profilePath = "citymap/" + (profile ?? System.Guid.NewGuid().ToString("N")) + "/";
			string loaded = null;
			ProfileMeneger.ActivateProfile(auth, (message, param) =>
			{
				if (message == "loaded")
					loaded = param.ToString();
			});
			Assert.Equal("success", loaded);
			return Region.Get(0);
		}

		[Fact]
		public void LadderWinMovesToTheNextStep()
		{
			Region region = NewGame();
			Activity_Ladder first = region.ladderActivity;
			Assert.Equal(1, first.currentStep);
			Assert.Equal(3, first.totalLength);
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
			for (int i = 0; i < 3; i++)
				region.ladderActivity.RaceEnded(true);
			Assert.True(region.ladderActivity.complited);
			Assert.Equal(3, region.currentLadderLevel);
		}

		[Fact]
		public void BossUnlocksAfterTheLaddersItAsksFor()
		{
			Region region = NewGame();
			Activity_Boss boss = region.bossActivity;
			Assert.Equal(2, region.GetBossRequiredLadderLevel());
			Assert.True(region.IsActivityLocked(boss));

			region.ladderActivity.RaceEnded(true);
			Assert.True(region.IsActivityLocked(boss));

			region.ladderActivity.RaceEnded(true);
			Assert.False(region.IsActivityLocked(boss));
		}

		[Fact]
		public void LockedBossDoesNotStartARace()
		{
			Region region = NewGame();
			Environment before = Environment.current;
			region.StartBossActivity(region.bossActivity, new DB.Boosters.Booster[0]);
			Environment.UpdateCicle();
			Assert.Same(before, Environment.current);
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
					Assert.Single(activity.rewards);
					drawn.Add(activity.rewards[0].type + ":" + activity.rewards[0].count);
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
		}

		static string Describe(Activity_Random[] activities)
		{
			var text = new System.Text.StringBuilder();
			foreach (Activity_Random activity in activities)
				text.Append(activity.opponent.name).Append(' ').Append(activity.rewards[0].type).Append(':').Append(activity.rewards[0].count).Append(' ').Append(activity.winMoney).Append(';');
			return text.ToString();
		}

		[Fact]
		public void Scratch()
		{
			NewGame();
			GameProgress.SetFlag(ProgressFlag.partition_available_race);
			DB.Environments.OwnerGarage.LoadGarage(null);
			for (int i = 0; i < 60 && !(Environment.current is DB.Environments.OwnerGarage); i++)
				host.Frame();
			host.Frames(150);
			TapObject("RaceButton");
			host.Frames(90);
			System.Console.WriteLine("CURRENT " + Environment.current);
			var w = new System.IO.StringWriter();
			host.PrintTree(w);
			System.IO.File.WriteAllText("/tmp/r7-garage.txt", w.ToString());
		}

		/// <summary>Taps the middle of the active GameObject of that name, as a player taps what the screen shows.</summary>
		static void TapObject(string name)
		{
			UnityEngine.Rect? rect = null;
			foreach (var go in UnityEngine.GameObject.live)
				if (go.name == name && go.activeInHierarchy && (rect = Player.Host.ScreenRect(go)).HasValue)
					break;
			Assert.True(rect.HasValue, name + " is not on the screen");
			host.Tap(rect.Value.center.x, rect.Value.center.y);
		}
	}
}
