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
		public void StylingCardsOfAProfileWithEveryTierOpenCountToTheLastTier()
		{
			// 270 styling cards pass the last tier (260); the profile is saved and loaded back.
			string profile = GameRun.NewProfile();
			try
			{
				new DB.Progress.Rewards.CollectionItemCardReward(DB.Progress.Collections.CollectionItemID.styling, 270).ApplayReward();
				GameProgress.ImmediatelySave();
				GameRun.NewProfile();
				GameRun.ActivateProfile(profile);

				// A styling card of 5 shows 275/260 and a full progress bar, as CollectionItemCardPrize reads them.
				var count = DB.Cars.Styling.GetCollectionCount(5);
				Assert.Equal(275f, count.min);
				Assert.Equal(260f, count.max);
				Assert.True(DB.Cars.Styling.GetProgressDelta(5).min >= 1f);
			}
			finally
			{
				// The cards' tier announcements wait in the reward queue; a race's start clears it so.
				DB.Activty.RewardAction.DesableRewards();
			}
		}

		[Fact]
		public void SavedProgressLoadsBackOnADeviceWithADecimalComma()
		{
			var deviceCulture = System.Globalization.CultureInfo.CurrentCulture;
			var decimalComma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
			decimalComma.NumberFormat.NumberDecimalSeparator = ",";
			try
			{
				System.Globalization.CultureInfo.CurrentCulture = decimalComma;
				string profile = GameRun.NewProfile();
				PlayerState.AddSilver(2500, LanteTra.CurrencyStream.unknown_In);
				Config.audio.music = 0.5f;
				GameProgress.ImmediatelySave();

				GameRun.NewProfile();
				GameRun.ActivateProfile(profile);
				Assert.Equal(2500, PlayerState.silver);
				Assert.Equal(0.5f, Config.audio.music);
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentCulture = deviceCulture;
			}
		}

		[Fact]
		public void AWheelCardPastTheLastTierShowsItsCount()
		{
			GameRun.NewProfile();
			var wheels = DB.Progress.Collections.CollectionItemID.wheels;
			// The card's icons, as the chest and race screens load them for their prizes.
			LanteTra.BundleManager.LoadBundle("textures/gui/bmp_icons_big", "icon_big");
			try
			{
				// Cards paid one by one open the three wheel tiers (5, 40 and 80 cards).
				new DB.Progress.Rewards.CollectionItemCardReward(wheels, 5).ApplayReward();
				new DB.Progress.Rewards.CollectionItemCardReward(wheels, 35).ApplayReward();
				new DB.Progress.Rewards.CollectionItemCardReward(wheels, 45).ApplayReward();

				var card = new DB.Progress.Rewards.CollectionItemCardReward(wheels, 2);
				var prize = new DB.Progress.Rewards.CollectionItemCardPrize(card);
				prize.Remove();
				Assert.Equal(87f, DB.Cars.Wheels.GetCollectionCount(2).min);
			}
			finally
			{
				// The tiers' reward screens wait for a race's end; no other test is to see them.
				DB.Activty.RewardAction.DesableRewards();
				LanteTra.BundleManager.UnloadBundle("icon_big");
			}
		}

		[Fact]
		public void AVinylCardShowsTheCountTheNextVinylStepNeeds()
		{
			GameRun.NewProfile();
			LanteTra.BundleManager.LoadBundle("textures/gui/bmp_icons_big", "icon_big");
			try
			{
				var card = new DB.Progress.Rewards.CollectionItemCardReward(DB.Progress.Collections.CollectionItemID.vinyls, 2);
				var prize = new DB.Progress.Rewards.CollectionItemCardPrize(card);
				var texts = new System.Collections.Generic.List<string>();
				prize.EachChildren(e => { if (e is LanteTra.UI.Label label) texts.Add(label.text); }, true);
				prize.Remove();
				Assert.Contains("2/5", texts);
			}
			finally
			{
				LanteTra.BundleManager.UnloadBundle("icon_big");
			}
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
		public void TwoPartsMadeOfTheSameMetallAreRefusedWhenItCoversOnlyOne()
		{
			GameRun.NewProfile();
			var bolts = new ResourceNeed(ResourceID.bolt, 2);
			var spring = new ResourceNeed(ResourceID.spring, 1);
			var none = new ResourceNeed(ResourceID.none, 0);

			// Two bolts take two metall and a spring two more: three metall cover either, not both.
			Resource.GetResource(ResourceID.bolt).OpenRecipe();
			Resource.GetResource(ResourceID.spring).OpenRecipe();
			Resource.GetResource(ResourceID.metall).AddCount(3);
			Assert.False(Resource.CheckResourcesWithCraft(bolts, spring, none, none));

			Resource.GetResource(ResourceID.metall).AddCount(1);
			Assert.True(Resource.CheckResourcesWithCraft(bolts, spring, none, none));
		}

		[Fact]
		public void SpentGoldCompletesTheSpendGoldQuest()
		{
			GameRun.NewProfile();
			Quest.AddQuest(QuestID.region_4_quest_412);
			Quest quest = Quest.GetExisting(QuestID.region_4_quest_412);

			// Its step counts the gold spent, 20 of it; gold earned does not count.
			PlayerState.AddGold(50);
			PlayerState.AddGold(-15);
			Assert.Equal(0.75f, quest.progress, 3);
			PlayerState.AddGold(-5);
			Assert.Equal(QuestState.complited, quest.state);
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
