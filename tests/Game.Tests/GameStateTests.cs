using System.Collections.Generic;
using DB;
using DB.Progress;
using DB.Progress.Quests;
using Xunit;
using Environment = LanteTra.Environment;

namespace Game.Tests
{
	public class GameStateTests
	{
		[Fact]
		public void LocalSaveButtonBeginsANewProfileAndItsCareerRace()
		{
			var host = GameRun.AtProfileSelect();
			GameRun.ForgetLocalProfile();

			GameRun.Tap(GameRun.Find("LocalSaveButton"));
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.Race, 60));

			// A new profile's state as PlayerState.Load gives it, with the first quest, the career
			// race, which took the start over from the garage.
			Assert.Equal(1, PlayerState.level);
			Assert.Equal(8, PlayerState.fuel);
			Assert.Equal(0, PlayerState.silver);
			Assert.Equal(0, PlayerState.gold);
			Assert.NotNull(Quest.GetExisting<CareerBegin>());
			Assert.False(GameProgress.GetFlag(ProgressFlag.careerStarted));

			// The race loads and its intro reaches the first dialog; then it is closed, leaving the
			// screens as they were before the start.
			Assert.True(GameRun.FramesUntil(() => GameRun.Find("DialogWindow") != null, 900));
			Environment.PopEnvironment();
			host.Frame();
		}

		[Fact]
		public void SavedProgressLoadsBackTheSameCounts()
		{
			string profile = GameRun.NewProfile();
			PlayerState.AddSilver(2500, LanteTra.CurrencyStream.unknown_In);
			PlayerState.AddGold(7);
			Resource.GetResource(ResourceID.metall).AddCount(3);
			GameProgress.SetFlag(ProgressFlag.careerStarted);
			GameProgress.ImmediatelySave();

			GameRun.NewProfile();
			Assert.Equal(0, PlayerState.silver);

			GameRun.ActivateProfile(profile);
			Assert.Equal(2500, PlayerState.silver);
			Assert.Equal(7, PlayerState.gold);
			Assert.Equal(3, Resource.GetResource(ResourceID.metall).count);
			Assert.True(GameProgress.GetFlag(ProgressFlag.careerStarted));
		}

		[Fact]
		public void AResourceRewardRaisesResourceCountChanging()
		{
			GameRun.NewProfile();
			var seen = new List<DB.Events.Resource_CountChanging>();
			System.Action<DB.Events.Resource_CountChanging> listener = e => seen.Add(e);
			DB.Events.Manager.onResource_CountChanged += listener;
			try
			{
				new DB.Progress.Rewards.Resources(ResourceID.rubber, 4).ApplayReward();
			}
			finally
			{
				DB.Events.Manager.onResource_CountChanged -= listener;
			}

			var change = Assert.Single(seen);
			Assert.Equal(ResourceID.rubber, change.resource);
			Assert.Equal(4, change.delta);
			Assert.Equal(4, Resource.GetResource(ResourceID.rubber).count);
		}

		[Fact]
		public void EachLevelUpPaysItsSkillPoint()
		{
			GameRun.NewProfile();
			// 100 exp leaves level 1, 740 level 2; each level pays one skill point.
			PlayerState.AddExperiance(100);
			Assert.Equal(2, PlayerState.level);
			Assert.Equal(1, Perk.GetAvailablePoints());
			PlayerState.AddExperiance(640);
			Assert.Equal(3, PlayerState.level);
			Assert.Equal(2, Perk.GetAvailablePoints());
		}

		[Fact]
		public void APartIsRefusedWhenNeitherStockNorMaterialsCoverIt()
		{
			GameRun.NewProfile();
			var bolts = new ResourceNeed(ResourceID.bolt, 2);
			var none = new ResourceNeed(ResourceID.none, 0);

			// A bolt is made of one metall, once its recipe is open.
			Resource.GetResource(ResourceID.bolt).OpenRecipe();
			Resource.GetResource(ResourceID.metall).AddCount(1);
			Assert.False(Resource.CheckResourcesWithCraft(bolts, none, none, none));

			Resource.GetResource(ResourceID.metall).AddCount(1);
			Assert.True(Resource.CheckResourcesWithCraft(bolts, none, none, none));
		}

		[Fact]
		public void FarmingQuestStepsCompleteTheQuestAndFinishGrantsItsReward()
		{
			GameRun.NewProfile();
			Quest.AddQuest(QuestID.region_4_quest_408);
			Quest quest = Quest.GetExisting(QuestID.region_4_quest_408);

			Resource.GetResource(ResourceID.metall).AddCount(6);
			Assert.Equal(0.3f, quest.progress, 3);
			Resource.GetResource(ResourceID.metall).AddCount(4);
			Resource.GetResource(ResourceID.plastic).AddCount(12);
			Assert.Equal(QuestState.complited, quest.state);

			quest.Finish();
			Assert.Equal(QuestState.finished, quest.state);
			Assert.Equal(10000, PlayerState.silver);
			Assert.Equal(2, Resource.GetResource(ResourceID.aluminium).count);
			Assert.Equal(14, Resource.GetResource(ResourceID.plastic).count);
			Assert.Null(Quest.GetExisting(QuestID.region_4_quest_408));
		}
	}
}
