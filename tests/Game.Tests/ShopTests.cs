using System;
using DB.Cars;
using DB.Progress;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Environment = LanteTra.Environment;

namespace Game.Tests
{
	/// <summary>
	/// The autosalon, the premium shop and its purchases, chests, the roulette, the gas station and
	/// fuel: each through the handler its screen calls.
	/// </summary>
	public class ShopTests : IDisposable
	{
		public void Dispose()
		{
			UnityEngine.Application.platform = RuntimePlatform.LinuxPlayer;
			StandInStore.ApproveNextPurchases(0);
			GameRun.ClearScreens();
		}

		static Player.Host host;

		/// <summary>A new game's garage with its first car, the training's windows closed.</summary>
		static void Garage()
		{
			host = GameRun.GarageWithFirstCar();
		}

		/// <summary>Loads the buildings from their saved state, as the progress's load does.</summary>
		static void LoadImmovables(string json)
		{
			DB.Immovables.Immovable.Load((System.Collections.Generic.Dictionary<string, object>)LanteTra.DataProcess.Json.Parse(json));
		}

		/// <summary>Frames until done, at most 3 s of the clock.</summary>
		static bool RealTimeUntil(Func<bool> done)
		{
			var end = DateTime.UtcNow.AddSeconds(3);
			while (!done() && DateTime.UtcNow < end)
			{
				Frames(1);
				System.Threading.Thread.Sleep(5);
			}
			return done();
		}

		static void Frames(int count)
		{
			GameRun.FramesUntil(() => false, count);
		}

		/// <summary>
		/// The dealer's class A list, its second car chosen: its buy window, given a name, takes the
		/// silver and the garage comes back with the car selected.
		/// </summary>
		[Fact]
		public void AutosalonBuysACarForSilverIntoTheGarage()
		{
			Garage();
			PlayerState.AddSilver(20000, LanteTra.CurrencyStream.unknown_In);
			int silver = PlayerState.silver;
			Environment.PushEnvironment(new DB.Environments.Autosalon());
			Assert.True(GameRun.FramesUntil(() => GameRun.Find("ClassHolder") != null, 120));
			GameRun.Tap(GameRun.Find("ClassHolder"));
			Frames(30);
			// The list begins with the Cobalt, owned; the next is the Nissan 240SX (model 1), 15000 silver.
			GameRun.Tap(GameRun.FindAll("CarSlot")[1]);
			Frames(10);
			GameRun.Tap(GameRun.Find("BuyButtonSilver"));
			Frames(10);
			GameRun.Tap(GameRun.Find("InputField"));
			TouchScreenKeyboard.HostFinish("Drifter", false);
			Frames(5);
			// The window's own buy button, above the right menu's.
			var buttons = GameRun.FindAll("BuyButtonSilver");
			GameRun.Tap(buttons[buttons.Count - 1]);
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.OwnerGarage, 60));
			Assert.Equal(silver - 15000, PlayerState.silver);
			Assert.True(Car.IsOwned(1));
			Assert.Equal("Drifter", Car.selected.name);
		}

		/// <summary>
		/// The first event's reward, the RegionC cars' half-price sale, running: the dealer halves
		/// the cars it names (91 for silver, 40 for gold) and leaves the others at full price.
		/// </summary>
		[Fact]
		public void AutosalonHalvesTheCarsARunningSaleNames()
		{
			Garage();
			new DB.Progress.Rewards.SpecialOfferReward(DB.PremiumShop.Actions.ShopActionID.cars_sale_RegionC_50).ApplayReward();
			var salon = new DB.Environments.Autosalon();
			Environment.PushEnvironment(salon);
			Assert.Equal(12000, salon.GetCarList(CarClass.A).Find(d => d.model == 91).carPrice.priceValue);
			Assert.Equal(225, salon.GetCarList(CarClass.B).Find(d => d.model == 40).carPrice.priceValue);
			Assert.Equal(15000, salon.GetCarList(CarClass.A).Find(d => d.model == 1).carPrice.priceValue);
		}

		/// <summary>
		/// The shop's gold tab lists the store's gold sets with their prices; a tap on one asks the
		/// store, which answers unpaid: no gold, and the lot can be tapped again.
		/// </summary>
		[Fact]
		public void GoldLotPurchaseIsRefusedUnpaid()
		{
			Garage();
			int gold = PlayerState.gold;
			DB.GUI.PremiumShop.Shop.OpenShop(DB.GUI.PremiumShop.ShopPartition.gold);
			Assert.True(GameRun.FramesUntil(() => GameRun.Find("GoldLot") != null, 60));
			Frames(10);
			Assert.Equal(6, GameRun.FindAll("GoldLot").Count);
			GameRun.Tap(GameRun.FindAll("GoldLot")[0]);
			Frames(10);
			Assert.EndsWith(": PaymentDeclined", StandInStore.current.purchaseLog[StandInStore.current.purchaseLog.Count - 1]);
			Assert.Equal(gold, PlayerState.gold);
			int asked = StandInStore.current.purchaseLog.Count;
			GameRun.Tap(GameRun.FindAll("GoldLot")[0]);
			Frames(10);
			Assert.Equal(asked + 1, StandInStore.current.purchaseLog.Count);
		}

		/// <summary>
		/// An offer running in the shop (the chest pack) is listed on the special offers tab with
		/// the store's price; paid once, its gold and chest are granted and the offer is done.
		/// </summary>
		[Fact]
		public void PaidSpecialOfferGrantsItsPackOnce()
		{
			Garage();
			UnityEngine.Application.platform = RuntimePlatform.Android;
			var pack = new DB.PremiumShop.Actions.Shop.Pack.Chest_1();
			DB.PremiumShop.Actions.ShopAction.AddAction(pack);
			int gold = PlayerState.gold;
			DB.GUI.PremiumShop.Shop.OpenShop(DB.GUI.PremiumShop.ShopPartition.auto);
			Assert.True(GameRun.FramesUntil(() => GameRun.Find("GreenBuyButton") != null, 60));
			Frames(10);
			StandInStore.ApproveNextPurchases(1);
			// The garage shows a new offer's preview over the shop: its buy button is the top one.
			var buttons = GameRun.FindAll("GreenBuyButton");
			int asked = StandInStore.current.purchaseLog.Count;
			GameRun.Tap(buttons[buttons.Count - 1]);
			Frames(10);
			Assert.Equal(asked + 1, StandInStore.current.purchaseLog.Count);
			Assert.Equal(DB.PremiumShop.Actions.ActionState.complited, pack.paymentState);
			// The pack's 300 gold; its chest opens (it holds no gold, but its cards may bring a level-up's).
			Assert.InRange(PlayerState.gold - gold, 300, 400);
			CloseChestOpening();
		}

		/// <summary>
		/// A purchase the store is told to take, on a phone (where the game checks receipts): the
		/// signed receipt passes and the gold set is granted once; the next tap is unpaid again.
		/// </summary>
		[Fact]
		public void PaidGoldLotGrantsItsGoldOnce()
		{
			Garage();
			UnityEngine.Application.platform = RuntimePlatform.Android;
			int gold = PlayerState.gold;
			DB.GUI.PremiumShop.Shop.OpenShop(DB.GUI.PremiumShop.ShopPartition.gold);
			Assert.True(GameRun.FramesUntil(() => GameRun.Find("GoldLot") != null, 60));
			Frames(10);
			StandInStore.ApproveNextPurchases(1);
			GameRun.Tap(GameRun.FindAll("GoldLot")[0]);
			Frames(10);
			GameRun.Tap(GameRun.FindAll("GoldLot")[0]);
			// The purchase's confirmation and cloud save run 2 s after it.
			Frames(70);
			Assert.EndsWith(": PaymentDeclined", StandInStore.current.purchaseLog[StandInStore.current.purchaseLog.Count - 1]);
			// The first set: 300 gold, once.
			Assert.Equal(gold + 300, PlayerState.gold);
		}

		/// <summary>The storage's chests menu over the garage, the slot selected.</summary>
		static void ChestsMenuAt(int slot)
		{
			var garage = DB.Environments.OwnerGarage.current;
			garage.garageGUI.PushToolkit(new DB.GUI.Garage.Storage.Chests.ChestsTB(garage));
			Frames(30);
			GameRun.Tap(GameRun.Find("ChestContainer ChestSlot_" + slot));
			Frames(10);
		}

		/// <summary>
		/// The chest opening screen shown: its cards turn, then taps continue through any reward
		/// screen the cards bring (a paint opened...) until it closes.
		/// </summary>
		static void CloseChestOpening()
		{
			Assert.NotNull(DB.GUI.Chests.ChestOpening.current);
			Frames(150);
			for (int i = 0; i < 10 && DB.GUI.Chests.ChestOpening.current != null; i++)
			{
				host.Tap(640, 360);
				Frames(60);
			}
			Assert.Null(DB.GUI.Chests.ChestOpening.current);
		}

		/// <summary>Takes the opened chest and taps through its opening screen; its silver lands.</summary>
		static void TakeChest()
		{
			int silver = PlayerState.silver;
			GameRun.Tap(GameRun.Find("Button_Blue"));
			Frames(5);
			CloseChestOpening();
			// A small chest of tier 1 holds 2500 to 5000 silver.
			Assert.InRange(PlayerState.silver - silver, 2500, 5000);
			// The chests menu is left, as Back leaves it.
			host.Back();
			Frames(10);
		}

		/// <summary>
		/// A small chest saved opening with its time run out is opened by the next frame, and the
		/// storage's Take opens it: its cards are applied.
		/// </summary>
		[Fact]
		public void ChestOpensOnItsTimerAndItsCardsLand()
		{
			Garage();
			int past = LanteTra.Application.localTime - 1;
			DB.Chest.Chest.Load((System.Collections.Generic.Dictionary<string, object>)LanteTra.DataProcess.Json.Parse(
				"{\"slots\":[{\"state\":2,\"chest\":1,\"time\":" + past + ",\"seed\":7,\"tier\":1},{},{},{}]}"));
			// The progress looks at the chests once a clock second.
			Assert.True(RealTimeUntil(() => DB.Chest.Chest.GetSlotState(0).state != DB.Chest.ChestSlotState.openning));
			Assert.Equal(DB.Chest.ChestSlotState.opened, DB.Chest.Chest.GetSlotState(0).state);
			ChestsMenuAt(0);
			TakeChest();
			Assert.Equal(DB.Chest.ChestSlotState.empty, DB.Chest.Chest.GetSlotState(0).state);
		}

		/// <summary>A chest begun opening is opened at once for its gold price.</summary>
		[Fact]
		public void ChestOpensNowForGold()
		{
			Garage();
			var slot = DB.Chest.Chest.GetSlotState(1);
			slot.SetChest(DB.Chest.Chest.Create(DB.Chest.ChestType.small, 7, 1), 1);
			slot.BeginOpening();
			PlayerState.AddGold(100);
			int gold = PlayerState.gold;
			int price = slot.openingPrice;
			ChestsMenuAt(1);
			GameRun.Tap(GameRun.Find("Button_Blue"));
			Frames(5);
			Assert.Equal(DB.Chest.ChestSlotState.opened, slot.state);
			Assert.InRange(gold - PlayerState.gold, price - 1, price);
			TakeChest();
		}

		/// <summary>
		/// A spin for gold takes its 50 gold, runs the wheel to the slot its seed picks, grants that
		/// reward and draws the next wheel's seed.
		/// </summary>
		[Fact]
		public void RouletteSpinForGoldGrantsWhatItLandsOn()
		{
			Garage();
			PlayerState.AddGold(100);
			int gold = PlayerState.gold;
			DB.GUI.Roulette.RouletteDataManager.seed = 1234;
			int seed = DB.GUI.Roulette.RouletteDataManager.seed;
			int silver = PlayerState.silver;
			var garage = DB.Environments.OwnerGarage.current;
			garage.garageGUI.PushToolkit(new DB.GUI.Roulette.RouletteTK());
			Assert.True(GameRun.FramesUntil(() => GameRun.Find("RouletteGoldButton") != null, 60));
			Frames(30);
			GameRun.Tap(GameRun.Find("RouletteGoldButton"));
			// The wheel of seed 1234 stops on its 5000 silver slot.
			Assert.True(GameRun.FramesUntil(() => DB.GUI.Roulette.RouletteDataManager.seed != seed, 3000));
			Assert.Equal(gold - 50, PlayerState.gold);
			Assert.Equal(silver + 5000, PlayerState.silver);
			host.Back();
			Frames(10);
		}

		/// <summary>
		/// Fuel a race spent comes back one unit per refill interval once the refill time passes,
		/// and the fuel window's full tank fills the rest for 50 gold.
		/// </summary>
		[Fact]
		public void SpentFuelRefillsOnItsTimerAndAFullTankForGold()
		{
			Garage();
			PlayerState.DecrementFuel(3, null);
			Assert.Equal(PlayerState.maxFuel - 3, PlayerState.fuel);
			// The refill timer started with the spending; here it has run out a moment ago.
			PlayerState.Load(new System.Collections.Generic.Dictionary<string, object> { { "fuel", PlayerState.maxFuel - 3 }, { "fuelRestore", LanteTra.Application.localTime - 1 } });
			PlayerState.UpdateMaxFuel();
			Assert.True(RealTimeUntil(() => PlayerState.fuel == PlayerState.maxFuel - 2));

			PlayerState.AddGold(60);
			int gold = PlayerState.gold;
			DB.GUI.FuelWindow.Open();
			Frames(10);
			GameRun.Tap(GameRun.Find("FullTankButton"));
			Frames(10);
			Assert.Equal(PlayerState.maxFuel, PlayerState.fuel);
			Assert.Equal(gold - 50, PlayerState.gold);
		}

		/// <summary>
		/// The dialog RandomWin_1 opens over a random race's cards when its collection card turns
		/// (the second random win): it loads, shows, and its button closes it with code 0, which
		/// unlocks the card screen's Next.
		/// </summary>
		[Fact]
		public void CollectionCardTrainingDialogShowsAndCloses()
		{
			Garage();
			int code = -1;
			DB.GUI.DialogWindow dialog = null;
			dialog = new DB.GUI.DialogWindow("training/training.collectionCard.open", () => dialog.BindEvents(c => code = c).Start());
			// Its own button (other screens' windows may have left theirs).
			Func<GameObject> button = () => GameRun.FindAll("ActionButton").Find(b => b.transform.IsChildOf(dialog.gameObject.transform));
			Assert.True(GameRun.FramesUntil(() => button() != null, 120));
			Frames(60);
			GameRun.Tap(button());
			Assert.True(GameRun.FramesUntil(() => code != -1, 60));
			Assert.Equal(0, code);
		}

		/// <summary>
		/// The region's five ladder steps: the fifth win (GloabelTrainingScript) adds the first
		/// event's and the expert races' quests, and only from then on do random races deal chest
		/// cards, whose chest lands in a storage slot.
		/// </summary>
		[Fact]
		public void FifthLadderStepOpensChestCardsInRandomRaces()
		{
			Garage();
			// The script the first car's training adds (FirstCar).
			DB.Progress.Quests.Quest.AddQuest(DB.Progress.Quests.QuestID.training_GlobalScript);
			var region = DB.Activty.Region.Get(0);
			Func<DB.Progress.Rewards.ChestRandomReward> chestCard = () =>
			{
				for (int i = 0; i < 20; i++)
				{
					region.RerollRandomActivity();
					foreach (var activity in region.randomActivityList)
						foreach (var reward in activity.rewards)
							if (reward is DB.Progress.Rewards.ChestRandomReward)
								return (DB.Progress.Rewards.ChestRandomReward)reward;
				}
				return null;
			};
			for (int i = 0; i < 4; i++)
				region.ladderActivity.RaceEnded(true);
			Assert.Null(chestCard());
			Assert.Null(DB.Progress.Quests.Quest.GetExisting(DB.Progress.Quests.QuestID.training_FirstEvent));

			region.ladderActivity.RaceEnded(true);
			Assert.True(region.ladderActivity.complited);
			Assert.NotNull(DB.Progress.Quests.Quest.GetExisting(DB.Progress.Quests.QuestID.training_FirstEvent));
			Assert.NotNull(DB.Progress.Quests.Quest.GetExisting(DB.Progress.Quests.QuestID.region_1_WinExpert_1));
			var card = chestCard();
			Assert.NotNull(card);
			card.ApplayReward();
			Assert.Equal(DB.Chest.ChestSlotState.full, DB.Chest.Chest.GetSlotState(0).state);
		}

		/// <summary>
		/// The first event's swap race, as FirstEvent builds it (no map of its own), starts on the
		/// region's first random-race map in the event's cars.
		/// </summary>
		[Fact]
		public void FirstEventSwapRaceStartsOnTheRegionsMap()
		{
			Garage();
			var swap = new DB.Activty.Events.SwapActivity();
			swap.opponentCar.path = "carsInstance/region/a/script/first.swap.opponent";
			swap.playerCar.path = "carsInstance/region/a/script/first.swap.player";
			DB.Activty.Region.Get(0).StartEventActivity(swap, new DB.Boosters.Booster[2]);
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.Races.Drag, 10));
			Assert.Same(swap, DB.Race.Race.currentRace.activity);
			Assert.Equal(DB.Race.MapID.region_1_Illegal, DB.Race.Race.currentRace.raceMap.mapID);
			GameRun.FramesUntil(() => false, 120);	// its scene loaded before the next test's restart
		}

		/// <summary>
		/// The immovables screen opens on the gas station: its menu's button buys it (level 1),
		/// its timer yields a unit of fuel when it runs out, and tapping the station takes it.
		/// </summary>
		[Fact]
		public void GasStationIsBoughtAndYieldsFuelOnItsTimer()
		{
			Garage();
			PlayerState.DecrementFuel(2, null);
			int fuel = PlayerState.fuel;
			// The station as saved, its next unit due a moment ago.
			LoadImmovables("{\"state\":[{\"level\":0,\"nextReward\":" + (LanteTra.Application.localTime - 1) + "}]}");
			var station = DB.Immovables.Immovable.list[0];
			Environment.PushEnvironment(new DB.Environments.Immovable());
			Assert.True(GameRun.FramesUntil(() => GameRun.Find("FlatButton") != null, 60));
			GameRun.Tap(GameRun.Find("FlatButton"));
			Frames(10);
			Assert.Equal(1, station.currentLevel);

			Assert.True(RealTimeUntil(() => station.ready));
			Frames(5);
			// The station's slot, tapped on its hexagon.
			GameRun.Tap(GameRun.FindAll("Botton")[0].transform.GetChild(0).gameObject);
			Frames(5);
			Assert.Equal(fuel + 1, PlayerState.fuel);
		}

		/// <summary>The fuel the station holds is saved with it and can be taken after a load.</summary>
		[Fact]
		public void GasStationKeepsItsStoredFuelThroughASaveAndLoad()
		{
			Garage();
			PlayerState.DecrementFuel(2, null);
			int fuel = PlayerState.fuel;
			LoadImmovables("{\"state\":[{\"level\":1,\"nextReward\":" + (LanteTra.Application.localTime - 1) + "}]}");
			Assert.True(RealTimeUntil(() => DB.Immovables.Immovable.list[0].ready));
			var saved = new System.Text.StringBuilder();
			DB.Immovables.Immovable.Save(saved);
			LoadImmovables(saved.ToString());
			DB.Immovables.Immovable.list[0].TakeReward();
			Assert.Equal(fuel + 1, PlayerState.fuel);
		}
	}
}
