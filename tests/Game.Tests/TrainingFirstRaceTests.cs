using DB.Progress.Quests;
using LanteTra;
using Xunit;
using Environment = LanteTra.Environment;

namespace Game.Tests
{
	public class TrainingFirstRaceTests
	{
		/// <summary>
		/// The first-race quest waits for the garage's sceneReady: the garage coming up tells it, and
		/// the quest opens its intro dialog over the garage.
		/// </summary>
		[Fact]
		public void TheGarageComingUpStartsTheFirstRaceIntroDialog()
		{
			GameRun.AtProfileSelect();
			bool signedIn = false;
			DB.AuthenticationManager.Local_Auth(result => signedIn = true);
			Assert.True(GameRun.FramesUntil(() => signedIn, 30));
			GameRun.ActivateProfile(System.Guid.NewGuid().ToString("N"));

			int garageReady = 0;
			System.Action<DB.Events.Environment_StateChanged> count = e =>
			{
				if (e.environment is DB.Environments.OwnerGarage && e.state == LanteTra.Environment_State.sceneReady)
					garageReady++;
			};
			DB.Events.Manager.onEnvironmentStateChanged += count;
			try
			{
				Quest.AddQuest(QuestID.training_FirstRace);
				DB.Environments.OwnerGarage.LoadGarage(null);
				Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.OwnerGarage, 60));
				Assert.Equal(1, garageReady);
				Assert.True(GameRun.FramesUntil(() => GameRun.Find("DialogWindow") != null, 90));
			}
			finally
			{
				DB.Events.Manager.onEnvironmentStateChanged -= count;
			}
		}
	}
}
