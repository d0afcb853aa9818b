using System;
using System.Collections.Generic;
using System.Linq;
using DB;
using DB.Progress;
using DB.Progress.Achivements;
using DB.Progress.MetaData;
using GooglePlayGames;
using LanteTra;
using LanteTra.Common;
using Xunit;
using Ads = UnityEngine.Advertisements;

namespace Game.Tests
{
	public class PlatformTests
	{
		/// <summary>Signs in with Google Play as profile select does; the controller it picks becomes the active one.</summary>
		static Social_Controller SignInWithGooglePlay()
		{
			AuthResult auth = new AuthResult(AuthType.none);
			AuthenticationManager.GooglePlay_Auth(result => auth = result);
			Assert.Equal(AuthType.playService, auth.method);
			Assert.IsType<Social_GooglePlayServices>(Social_Controller.active);
			return Social_Controller.active;
		}

		static bool Save(Social_Controller social, int ingameTime, int revision, byte[] data)
		{
			bool? saved = null;
			social.CloudSaveRequest(ingameTime, revision, data, ok => saved = ok);
			Assert.Equal(CloudSaveRoutine.idle, social.cloudSaveRoutine);
			return saved == true;
		}

		static CloudSaveMetaData Load(Social_Controller social)
		{
			CloudSaveRequestResult? result = null;
			CloudSaveMetaData loaded = null;
			social.CloudLoadRequest((res, meta) => { result = res; loaded = meta; });
			Assert.Equal(CloudSaveRequestResult.success, result);
			Assert.Equal(CloudSaveRoutine.idle, social.cloudSaveRoutine);
			return loaded;
		}

		[Fact]
		public void CloudSaveIsLoadedBackWithItsRevisionAndPlayTime()
		{
			Social_Controller social = SignInWithGooglePlay();
			byte[] progress = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };

			Assert.True(Save(social, 3600, 12, progress));
			CloudSaveMetaData loaded = Load(social);

			Assert.Equal(progress, loaded.gameData);
			Assert.Equal(12, loaded.revision);
			Assert.Equal(3600, loaded.inGameTime);
		}

		[Fact]
		public void GooglePlayButtonOnADeviceWithoutTheSaveReachesTheGarageWithTheCloudProgress()
		{
			GameRun.AtProfileSelect();
			// This player's game, its career begun, saved to the cloud from another device.
			AuthResult auth = new AuthResult(AuthType.none);
			AuthenticationManager.GooglePlay_Auth(result => auth = result);
			ProfileMeneger.ActivateProfile(auth, (message, param) => { });
			DB.Progress.Quests.Quest.GetExisting<DB.Progress.Quests.CareerBegin>()?.Complite();
			PlayerState.AddSilver(4321, CurrencyStream.unknown_In);
			int silver = PlayerState.silver;
			Assert.True(Save(Social_Controller.active, 60, 3, GameProgress.GetProgressSaveData()));
			System.IO.Directory.Delete(ProfileMeneger.profileDirectory, true);
			// Another profile was played here since.
			GameRun.NewProfile();
			GameRun.AtProfileSelect();

			GameRun.Tap(GameRun.Find("GooglePlaySeriveButton"));

			Assert.True(GameRun.FramesUntil(() => LanteTra.Environment.current is DB.Environments.OwnerGarage, 120));
			Assert.Equal(silver, PlayerState.silver);
			// The garage has fully come up: the first-race training's intro dialog is up on it.
			Assert.True(GameRun.FramesUntil(() => GameRun.Find("ActionButton") != null, 200));

			// Played on and saved, then uploaded: the upload holds itself as synced at its revision,
			// so a device keeping it sees no conflict.
			GameProgress.ImmediatelySave();
			DB.Environments.OwnerGarage.current.CloudSaveRequest();
			CloudSaveMetaData cloud = Load(Social_Controller.active);
			Assert.Equal(cloud.revision, GameProgress.ParseBinaryToJSON(cloud.gameData).GetJSON("metadata").GetJSON("cloudSave").GetInt("rootRevision", 0));
		}

		[Fact]
		public void LoadConflictKeepsTheCopyWithTheHigherRevision()
		{
			Social_Controller social = SignInWithGooglePlay();
			Assert.True(Save(social, 100, 5, new byte[] { 5, 5, 5 }));
			// Another device saved revision 7 from an older snapshot: the service holds two heads.
			LocalSavedGameClient.CommitFromAnotherDevice("progress.sav", new byte[] { 7, 7, 7 }, "7:90", TimeSpan.FromSeconds(90));

			CloudSaveMetaData loaded = Load(social);

			Assert.Equal(new byte[] { 7, 7, 7 }, loaded.gameData);
			Assert.Equal(7, loaded.revision);
			Assert.Equal(90, loaded.inGameTime);
		}

		[Fact]
		public void KeepingTheCloudGameMakesItTheSaveThisDeviceLoads()
		{
			// The choice is offered over a screen of the game (the garage's, in play).
			var host = GameRun.AtProfileSelect();
			// Signed in to Google Play, whose cloud holds the other game.
			SignInWithGooglePlay();
			string id = Guid.NewGuid().ToString("N");
			var auth = new AuthResult(AuthType.local, "cloud-" + id, id, "local_player");
			string loaded = null;
			ProfileMeneger.ActivateProfile(auth, (message, param) => { if (message == "loaded") loaded = param.ToString(); });
			Assert.Equal("success", loaded);
			// The cloud game: this profile with 1234 more silver, saved as revision 9; the garage
			// parses it to offer the choice (OwnerGarage.ProcessCloudData).
			PlayerState.AddSilver(1234, CurrencyStream.unknown_In);
			int silver = PlayerState.silver;
			var cloud = new CloudSaveMetaData(100, 9).SetGameData(GameProgress.GetProgressSaveData());
			cloud.SetJSON(GameProgress.ParseBinaryToJSON(cloud.gameData));
			// This device has played on since.
			PlayerState.AddSilver(500, CurrencyStream.unknown_In);

			bool? keptCloud = null;
			var selector = new DB.GUI.Garage.GameRevisionSelector(cloud, isCloud => keptCloud = isCloud);
			var buttons = new List<DB.GUI.ButtonShared>();
			selector.container.EachChildren(e => { if (e is DB.GUI.Garage.SevisionSelectorButton b) buttons.Add(b); }, true);
			buttons[1].tapAction();
			// The game restarts on the chosen save.
			host.Frames(4);

			Assert.True(keptCloud);
			GameProgress.SetTargetProfile(auth, ProfileMeneger.profileDirectory);
			GameLoadingResult local = GameProgress.LoadFromDisk();
			Assert.Equal(LoadingResult.success, local.result);
			Assert.Equal(silver, local.progress.GetJSON("player").GetInt("silver", 0));
		}

		[Fact]
		public void SkippedRewardedVideoGrantsNoFuelAndAWatchedOneDoes()
		{
			// The game started as the Player starts it: fonts, analytics and the ad system are up.
			var host = GameRun.AtProfileSelect();
			// 3 fuel, the next free refill an hour away.
			PlayerState.Load(new Dictionary<string, object> { { "fuel", 3 }, { "fuelRestore", LanteTra.Application.localTime + 3600 } });
			PlayerState.UpdateMaxFuel();
			var button = new DB.GUI.FuelWindow.FreeFuel();
			try
			{
				Ads.Advertisement.nextResult = Ads.ShowResult.Skipped;
				button.tapAction();
				host.Frame();
				Assert.Equal(3, PlayerState.fuel);

				Ads.Advertisement.nextResult = Ads.ShowResult.Finished;
				button.tapAction();
				host.Frame();
				Assert.Equal(4, PlayerState.fuel);
			}
			finally
			{
				Ads.Advertisement.nextResult = Ads.ShowResult.Finished;
			}
		}

		[Fact]
		public void WinnerAchievementIsUnlockedOnceAtTheHundredthWin()
		{
			SignInWithGooglePlay();
			DB.Events.Manager.Unlock();
			Achivement.Load(new Dictionary<string, object>());
			Achivement.Init();
			PlayGamesPlatform.reported.Clear();
			var win = new DB.Race.ProgressState { winner = true };

			for (int i = 0; i < 101; i++)
				DB.Events.Manager.Race_Ended(null, win);

			var winner = PlayGamesPlatform.reported.Where(r => r.Key == "ACHIEVEMENT_ID_WINNER").ToList();
			Assert.Equal(100, winner.Count);
			Assert.Equal(99.0, winner[98].Value);
			Assert.Equal(100.0, winner[99].Value);
		}

		[Fact]
		public void WinsCountedBeforeASaveCountOnAfterItIsLoaded()
		{
			SignInWithGooglePlay();
			DB.Events.Manager.Unlock();
			System.IO.File.Delete(LocalStore.PathOf("achievements.json"));
			try
			{
				Achivement.Load(new Dictionary<string, object>());
				Achivement.Init();
				var win = new DB.Race.ProgressState { winner = true };
				for (int i = 0; i < 99; i++)
					DB.Events.Manager.Race_Ended(null, win);
				var saved = new System.Text.StringBuilder();
				Achivement.Save(saved);

				// The next start reads the profile's save back.
				Achivement.Load((Dictionary<string, object>)LanteTra.DataProcess.Json.Parse(saved.ToString()));
				Achivement.Init();
				PlayGamesPlatform.reported.Clear();
				DB.Events.Manager.Race_Ended(null, win);

				var winner = PlayGamesPlatform.reported.Where(r => r.Key == "ACHIEVEMENT_ID_WINNER").ToList();
				Assert.Single(winner);
				Assert.Equal(100.0, winner[0].Value);
			}
			finally
			{
				System.IO.File.Delete(LocalStore.PathOf("achievements.json"));
			}
		}

		[Fact]
		public void AnAchievementTheServiceHoldsAsUnlockedIsNotReportedAgain()
		{
			SignInWithGooglePlay();
			DB.Events.Manager.Unlock();
			// Unlocked earlier (on another device): the service's list has it at 100%.
			PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_WINNER", 100, null);
			try
			{
				// A profile whose save holds no achievements, as Achivement.Load reads every save.
				Achivement.Load(new Dictionary<string, object>());
				Achivement.Init();
				PlayGamesPlatform.reported.Clear();

				DB.Events.Manager.Race_Ended(null, new DB.Race.ProgressState { winner = true });

				Assert.DoesNotContain(PlayGamesPlatform.reported, r => r.Key == "ACHIEVEMENT_ID_WINNER");
			}
			finally
			{
				System.IO.File.Delete(LocalStore.PathOf("achievements.json"));
			}
		}

		[Fact]
		public void RaceEndMilestoneIsRecordedByAnalyticsAndPlayGamesOnce()
		{
			SignInWithGooglePlay();
			Metrics.Init();
			// A new profile's metadata: no milestone reached yet.
			GameMetaData.Load(new Dictionary<string, object>());
			int recordedBefore = AppMetrica.recorded.Count;
			var events = (LocalEventsClient)PlayGamesPlatform.Instance.Events;
			ulong countBefore;
			events.counts.TryGetValue("YOUR_EVENT_ID_TRAIN_RACE_RACE_ENDED", out countBefore);

			GameMetaData.milestones.Reach("TrainRace.RaceEnded");
			GameMetaData.milestones.Reach("TrainRace.RaceEnded");

			var milestones = AppMetrica.recorded.Skip(recordedBefore)
				.Where(r => r.Key == "event")
				.Select(r => (KeyValuePair<string, IDictionary<string, object>>)r.Value)
				.Where(e => e.Key == "milestone").ToList();
			Assert.Single(milestones);
			Assert.True(milestones[0].Value.ContainsKey("TrainRace.RaceEnded"));
			Assert.Equal("TrainRace.RaceEnded", AppMetrica.profileAttributes["LastMilestone"]);
			Assert.Equal(countBefore + 1, events.counts["YOUR_EVENT_ID_TRAIN_RACE_RACE_ENDED"]);
		}

		[Fact]
		public void ALifetimeValueTierReachedIsSentToFacebookAsALevel()
		{
			GameRun.NewProfile();
			Facebook.Unity.FB.events.Clear();

			GameMetaData.liveTimeValue.AddValue(3f);

			var level = Assert.Single(Facebook.Unity.FB.events, e => e.Key == "fb_mobile_level_achieved");
			Assert.Equal(1, ((Dictionary<string, object>)level.Value[1])["fb_level"]);
		}
	}
}
