using System;
using DB;
using DB.Cars;
using DB.Progress;
using DB.Progress.Quests;
using DB.GUI.Garage;
using LanteTra;
using UnityEngine;
using Xunit;
using Environment = LanteTra.Environment;

namespace Game.Tests
{
	public class GarageTests : IDisposable
	{
		/// <summary>The garage and its menus are taken down after each test, as a restart does.</summary>
		public void Dispose()
		{
			DB.Events.Manager.onGarageToolkitChanged -= Shown;
			GameRun.ClearScreens();
		}

		static Player.Host host;
		static Toolkit shown;

		/// <summary>
		/// A new game's garage with its first car, as the first-car choice builds it, every
		/// bottom-bar section let open; shown follows the garage's current toolkit.
		/// </summary>
		static void GarageWithFirstCar()
		{
			host = GameRun.GarageWithFirstCar();
			GarageMainMenu.current.EnableButtons(true, true, true, true, true, true, true);
			shown = null;
			DB.Events.Manager.onGarageToolkitChanged -= Shown;
			DB.Events.Manager.onGarageToolkitChanged += Shown;
		}

		static void Shown(DB.Events.Garage_ToolkitChanged evnt)
		{
			shown = evnt.toolkit;
		}

		/// <summary>Taps a menu tile (named after its title's key) as a person taps what `tree` shows.</summary>
		static void TapTile(string name)
		{
			GameRun.Tap(GameRun.Find("TexturedRect " + name));
			GameRun.FramesUntil(() => false, 60);
		}

		[Fact]
		public void CarMenuSettingsTileOpensTheSettingsTools()
		{
			GarageWithFirstCar();
			GameRun.Tap(GameRun.Find("UpgradeButton"));
			GameRun.FramesUntil(() => false, 30);
			Assert.IsType<Menu_Car>(shown);

			TapTile("menu.car.settings.title");
			Assert.IsType<Menu_Car>(shown);
			Assert.NotNull(GameRun.Find("TexturedRect menu.car.settings.gearbox"));

			TapTile("menu.car.settings.nitro");
			Assert.IsType<DB.GUI.Garage.Settings.Nitro.NitroTB>(shown);
			Assert.NotNull(GameRun.Find("TileTextureRect Menu"));
		}

		[Fact]
		public void GarageGivesTheOwnedCarABodyForTheWheelsTool()
		{
			GarageWithFirstCar();
			Assert.NotNull(Car.selected.physic);
			GameRun.Tap(GameRun.Find("UpgradeButton"));
			GameRun.FramesUntil(() => false, 30);
			TapTile("menu.car.wheels.title");
			Assert.IsType<DB.GUI.Garage.Wheels.WheelTB>(shown);
		}

		/// <summary>
		/// The gearbox tool's graph, read from the garage car's settled wheels: each gear's arrow ends
		/// at its own speed, and dragging the first gear's slider moves that gear's arrow.
		/// </summary>
		[Fact]
		public void GearboxGraphArrowsAnswerARatioChange()
		{
			OpenCarTool("menu.car.settings.title");
			TapTile("menu.car.settings.gearbox");
			Assert.IsType<DB.GUI.Garage.Settings.Gearbox.GearboxTB>(shown);
			// The graph's marks holder (its table's one Rect) holds the cutoff mark, then an arrow a gear.
			Transform table = GameRun.Find("TransmissionGraph").transform.GetChild(0), marks = null;
			for (int i = 0; i < table.childCount; i++)
				if (table.GetChild(i).name == "Rect")
					marks = table.GetChild(i);
			Rect first = Player.Host.ScreenRect(marks.GetChild(1).gameObject).Value;
			Assert.NotEqual(first.xMin, Player.Host.ScreenRect(marks.GetChild(2).gameObject).Value.xMin);

			Rect handle = Player.Host.ScreenRect(GameRun.Find("GBXRatioSlider").transform.GetChild(0).GetChild(0).GetChild(1).gameObject).Value;
			host.Swipe(handle.center, handle.center + new Vector2(100, 0));
			GameRun.FramesUntil(() => false, 10);
			Assert.NotEqual(first, Player.Host.ScreenRect(marks.GetChild(1).gameObject).Value);
		}

		/// <summary>
		/// The tuning menu's first upgrade (its bolt, belt and sheave), selected by a tap on its icon: the
		/// bottom bar offers no install button without its parts; with them its install button
		/// (BottomMenu.InstallTap) installs it, spending its parts and its price.
		/// </summary>
		[Fact]
		public void TuningInstallsAnUpgradeOnlyWithItsPartsAndTakesThem()
		{
			UpgradeDesc upgrade = OpenFirstUpgrade();
			PlayerState.AddSilver(upgrade.price + 100, CurrencyStream.unknown_In);
			GameRun.FramesUntil(() => false, 10);
			Assert.Null(GameRun.Find("UpgradeButton"));
			foreach (var need in PartsOf(upgrade))
				Resource.GetResource(need.resource).AddCount(need.count);
			GameRun.FramesUntil(() => false, 10);

			GameRun.Tap(GameRun.Find("UpgradeButton"));
			GameRun.FramesUntil(() => false, 10);
			Assert.True(Car.selected.GetUpgradeState(upgrade.id));
			Assert.Equal(100, PlayerState.silver);
			foreach (var need in PartsOf(upgrade))
				Assert.Equal(0, Resource.GetResource(need.resource).count);
		}

		/// <summary>Without the silver the install opens NeedMoreSilver and leaves the car and the counts.</summary>
		[Fact]
		public void TuningRefusesAnUpgradeThePlayerCannotAfford()
		{
			UpgradeDesc upgrade = OpenFirstUpgrade();
			foreach (var need in PartsOf(upgrade))
				Resource.GetResource(need.resource).AddCount(need.count);
			GameRun.FramesUntil(() => false, 10);
			int silver = PlayerState.silver;
			Assert.True(silver < upgrade.price);

			GameRun.Tap(GameRun.Find("UpgradeButton"));
			GameRun.FramesUntil(() => false, 30);
			Assert.False(Car.selected.GetUpgradeState(upgrade.id));
			Assert.Equal(silver, PlayerState.silver);
			Assert.NotNull(GameRun.Find("NeedMoreSilver"));
		}

		/// <summary>
		/// While the training's script runs, the second upgrade installed from the menu opens its
		/// dialog (training/training.baseScript.carUpgrade) with the button that closes it.
		/// </summary>
		[Fact]
		public void SecondUpgradeOpensTheTrainingDialog()
		{
			GarageWithFirstCar();
			DB.Progress.Quests.Quest.AddQuest(DB.Progress.Quests.QuestID.training_GlobalScript);
			PlayerState.AddSilver(Car.selected.prefab.GetUpgrade(2).price, CurrencyStream.unknown_In);
			Resource.GetResource(ResourceID.tank).AddCount(1);
			GameRun.Tap(GameRun.Find("UpgradeButton"));
			GameRun.FramesUntil(() => false, 30);
			TapTile("menu.car.tuning.title");
			var tree = Assert.IsType<DB.GUI.Garage.Tuning.MenuTuningTree>(shown);
			int selected = 0;
			tree.onElementSelect += desc => selected = desc.id;
			foreach (var go in GameRun.FindAll("TuningIcon"))
				if (selected != 2)
				{
					GameRun.Tap(go.transform.GetChild(0).gameObject);
					GameRun.FramesUntil(() => false, 10);
				}
			Assert.Equal(2, selected);
			// A dialog an earlier test left (off-screen) is not this one: wait for a new button.
			var earlier = new System.Collections.Generic.HashSet<GameObject>(GameRun.FindAll("ActionButton"));
			GameRun.Tap(GameRun.Find("UpgradeButton"));
			Assert.True(GameRun.FramesUntil(() => Car.selected.GetUpgradeState(2) && GameRun.FindAll("ActionButton").Exists(b => !earlier.Contains(b)), 300));
		}

		/// <summary>
		/// The free chest's training done, the map its dialog opens and back: the crafting training opens
		/// the tuning tree, its hints lead to the first upgrade, its bolt slot and the resource window's
		/// create button, whose craft (of the chest's metal and silver) completes the training, opens
		/// crafting and prints no error.
		/// </summary>
		[Fact]
		public void CraftingTrainingCraftsABoltAfterTheFreeChest()
		{
			GarageWithFirstCar();
			// What the free chest pays towards a bolt (FirstFreeChest.ChestOpening).
			PlayerState.AddSilver(3500, CurrencyStream.unknown_In);
			Resource.GetResource(ResourceID.metall).AddCount(3);
			int bolts = Resource.GetResource(ResourceID.bolt).count;
			// The chest's dialog closes as FirstFreeChest.ChestOpened binds it: the map, the training's end.
			Quest.AddQuest(QuestID.training_FirstFreeChest);
			Environment.PushEnvironment(new DB.Environments.MapViewNew());
			Quest.GetExisting(QuestID.training_FirstFreeChest).Complite();
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.MapViewNew, 120));
			Environment.PopEnvironment();
			Assert.True(GameRun.FramesUntil(() => shown is DB.GUI.Garage.Tuning.MenuTuningTree && GameRun.Find("TuningIcon") != null, 300));
			GameRun.FramesUntil(() => false, 30);

			GameRun.Tap(GameRun.Find("TuningIcon").transform.GetChild(0).gameObject);
			GameRun.FramesUntil(() => false, 30);
			GameRun.Tap(GameRun.FindAll("ResourceSlot")[0]);
			GameRun.FramesUntil(() => false, 30);
			GameObject create = GameRun.Find("CreateButton createButton");
			Assert.Contains(GameRun.FindAll("InfoWindow InfoWindow"), hint => hint.transform.parent.gameObject == create);
			var errors = new System.IO.StringWriter();
			var stderr = Console.Error;
			Console.SetError(errors);
			GameRun.Tap(create);
			GameRun.FramesUntil(() => false, 10);
			Console.SetError(stderr);
			Assert.DoesNotContain("Error", errors.ToString());
			Assert.True(Quest.GetComplited(QuestID.training_FirstCrafting));
			Assert.True(GameProgress.GetFlag(ProgressFlag.craftingAvailable));
			Assert.Equal(bolts + 1, Resource.GetResource(ResourceID.bolt).count);
		}

		/// <summary>The quest-completed window freezes the garage's camera on its shot; closed (its root popped), the camera renders again.</summary>
		[Fact]
		public void QuestCompletedWindowClosedLetsTheCameraRenderAgain()
		{
			GarageWithFirstCar();
			var camera = Environment.current.GetCamera().unityCamera;
			DB.GUI.Garage.Quests.QuestComplitedWindow.Open(new DB.Progress.Quests.Region_1.DragTime());
			Assert.False(camera.enabled);
			LanteTra.UI.GUI.active.PopRoot();
			Assert.True(camera.enabled);
		}

		/// <summary>The parts an upgrade needs: those of its resource_0..3 that name a resource.</summary>
		static System.Collections.Generic.IEnumerable<ResourceNeed> PartsOf(UpgradeDesc upgrade)
		{
			foreach (var need in new[] { upgrade.resource_0, upgrade.resource_1, upgrade.resource_2, upgrade.resource_3 })
				if (need.resource != ResourceID.none)
					yield return need;
		}

		/// <summary>The garage's tuning menu, its first upgrade selected by a tap on its icon.</summary>
		static UpgradeDesc OpenFirstUpgrade()
		{
			GarageWithFirstCar();
			GameRun.Tap(GameRun.Find("UpgradeButton"));
			GameRun.FramesUntil(() => false, 30);
			TapTile("menu.car.tuning.title");
			var tree = Assert.IsType<DB.GUI.Garage.Tuning.MenuTuningTree>(shown);
			UpgradeDesc? selected = null;
			tree.onElementSelect += desc => selected = desc;
			GameRun.Tap(GameRun.Find("TuningIcon").transform.GetChild(0).gameObject);
			GameRun.FramesUntil(() => false, 30);
			Assert.True(selected.HasValue);
			return selected.Value;
		}

		/// <summary>The character menu's statistics, achievements and tasks tiles each open their page; Back closes it.</summary>
		[Fact]
		public void CharacterTilesOpenStatisticsAchievementsAndTasks()
		{
			GarageWithFirstCar();
			foreach (var tile in new[] { "menu.char.statistic.title", "menu.char.achiviments.title", "menu.char.task.title" })
			{
				GameRun.Tap(GameRun.Find("CharacterButton"));
				GameRun.FramesUntil(() => false, 30);
				Assert.IsType<Menu_Character>(shown);
				TapTile(tile);
				Assert.False(shown is Menu_Character, tile);
				host.Back();
				GameRun.FramesUntil(() => false, 30);
				Assert.IsType<Menu_Character>(shown);
				host.Back();
				GameRun.FramesUntil(() => false, 30);
				Assert.IsType<GarageMainMenu>(shown);
			}
		}

		/// <summary>
		/// The cross-promotion banner's windows: with no other app on the device each offers the
		/// install and pays nothing; an installed app's window, looking again once its store was opened,
		/// pays its gold once.
		/// </summary>
		[Fact]
		public void CrossPromotionPaysOnlyForAnInstalledApp()
		{
			GarageWithFirstCar();
			GameProgress.SetFlag(ProgressFlag.partition_available_upgrade);
			// The main menu shows the banner when it comes back.
			GameRun.Tap(GameRun.Find("CharacterButton"));
			GameRun.FramesUntil(() => false, 30);
			host.Back();
			GameRun.FramesUntil(() => false, 30);
			GameRun.Tap(GameRun.Find("CrossPromoBanner"));
			GameRun.FramesUntil(() => false, 60);
			int gold = PlayerState.gold;
			var windows = new System.Collections.Generic.List<DB.GUI.CrossPromo.CrossPromoWindow>();
			Environment.current.gui.rootNode.EachChildren(e => { if (e is DB.GUI.CrossPromo.CrossPromoWindow w) windows.Add(w); }, true);
			Assert.Equal(5, windows.Count);
			Assert.Equal(5, GameRun.FindAll("NotificationButtonGreen").Count);
			Assert.Empty(GameRun.FindAll("NotificationButtonBlue"));

			// The apps installed now: only the window whose store was opened looks again.
			foreach (var w in windows)
				UnityEngine.AndroidJavaObject.HostInstallPackage(w.appID);
			GameRun.Tap(GameRun.FindAll("NotificationButtonGreen")[0]);
			Assert.True(GameRun.FramesUntil(() => GameRun.FindAll("NotificationButtonBlue").Count == 1, 30));
			var tapped = windows.Find(w => UnityEngine.Application.OpenedUrls.Exists(u => u.Contains("id=" + w.appID + "&")));
			Assert.Equal(gold, PlayerState.gold);
			GameRun.Tap(GameRun.Find("NotificationButtonBlue"));
			GameRun.FramesUntil(() => false, 30);
			Assert.Equal(gold + tapped.reward, PlayerState.gold);
			Assert.Empty(GameRun.FindAll("NotificationButtonBlue"));
		}

		/// <summary>The cars menu's tile of another owned car makes it the current car.</summary>
		[Fact]
		public void CarsMenuSwitchesTheCurrentCar()
		{
			GarageWithFirstCar();
			Car first = Car.selected;
			Car.AddToOwning(new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.bmw", null, -1), null));
			GameRun.Tap(GameRun.Find("CarsButton"));
			GameRun.FramesUntil(() => false, 30);
			var slots = GameRun.FindAll("CarSlot");
			Assert.Equal(2, slots.Count);
			foreach (var slot in slots)
			{
				Car before = Car.selected;
				GameRun.Tap(slot);
				GameRun.FramesUntil(() => false, 30);
				if (before != first)
					Assert.Same(first, Car.selected);
				else
					Assert.NotSame(first, Car.selected);
			}
		}

		/// <summary>A paint sample tapped and applied (PaintSwitcher's apply button) becomes the body's paint.</summary>
		[Fact]
		public void PaintingAppliesAPaint()
		{
			OpenCarTool("menu.car.painting.title");
			int sample = Car.selected.paint_Body.sample == 1 ? 2 : 1;
			GameRun.Tap(GameRun.Find("TexturedRect paint_" + sample));
			GameRun.Tap(GameRun.Find("NotificationButton"));
			GameRun.FramesUntil(() => false, 10);
			Assert.Equal(sample, Car.selected.paint_Body.sample);
			Assert.Null(Car.selected.paint_Body_Temporary);
		}

		/// <summary>A bought styling variant tapped and installed (VariantSwitcher's button) is the slot's part.</summary>
		[Fact]
		public void StylingInstallsAPart()
		{
			GarageWithFirstCar();
			Styling.SetAvailable(Car.selected.prefab.model, FirstStylingSlot(), 1);
			GameRun.Tap(GameRun.Find("UpgradeButton"));
			GameRun.FramesUntil(() => false, 30);
			TapTile("menu.car.styling.title");
			GameRun.Tap(GameRun.Find("TexturedRect variant_1"));
			GameRun.Tap(GameRun.Find("NotificationButton"));
			GameRun.FramesUntil(() => false, 10);
			Assert.Equal(1, Car.selected.GetStylingSlot(FirstStylingSlot()).variant);
		}

		/// <summary>
		/// A styling variant not yet bought opens its buy window at the install button: its silver
		/// payment, short, opens NeedMoreSilver and fits nothing; paid, it takes the price and fits
		/// the part, kept as bought.
		/// </summary>
		[Fact]
		public void StylingBuysAPartBeforeInstallingIt()
		{
			OpenCarTool("menu.car.styling.title");
			StylingSlots slot = FirstStylingSlot();
			int price = Array.Find(Car.selected.prefab.stylingVariant[(int)slot], v => v.variantId == 1).costSilver;
			GameRun.Tap(GameRun.Find("TexturedRect variant_1"));
			GameRun.Tap(GameRun.Find("NotificationButton"));
			GameRun.FramesUntil(() => false, 10);
			// The silver button is the window's first.
			GameObject silver = GameRun.Find("NotificationBuyButton");
			GameRun.Tap(silver);
			GameRun.FramesUntil(() => false, 10);
			Assert.NotNull(GameRun.Find("NeedMoreSilver"));
			Assert.Equal(0, Car.selected.GetStylingSlot(slot).variant);

			host.Back();
			PlayerState.AddSilver(price + 100, CurrencyStream.unknown_In);
			// A button takes a second tap 0.75 s of the clock after the first.
			System.Threading.Thread.Sleep(800);
			GameRun.Tap(silver);
			GameRun.FramesUntil(() => false, 10);
			Assert.Equal(1, Car.selected.GetStylingSlot(slot).variant);
			Assert.Equal(100, PlayerState.silver);
			Assert.Equal(3UL, Styling.GetAvailable(Car.selected.prefab.model, slot));
		}

		/// <summary>The styling tool opens on the first slot with a choice of parts.</summary>
		static StylingSlots FirstStylingSlot()
		{
			return (StylingSlots)Array.FindIndex(Car.selected.prefab.stylingVariant, variants => variants != null && variants.Length > 1);
		}

		/// <summary>A rim tapped and fitted (VariantSwitcher's button) is the rear axle's wheel.</summary>
		[Fact]
		public void WheelsFitARim()
		{
			OpenCarTool("menu.car.wheels.title");
			int rim = Car.selected.wheel2_model == 3 ? 9 : 3;
			GameRun.Tap(GameRun.Find("TexturedRect variant_" + rim));
			GameRun.Tap(GameRun.Find("NotificationButton"));
			GameRun.FramesUntil(() => false, 10);
			// The tool opens on axle 0, whose rim is wheel2_model.
			Assert.Equal(rim, Car.selected.wheel2_model);
		}

		/// <summary>The vinyl menu's add button adds a layer to the car's vinyls and opens its editor.</summary>
		[Fact]
		public void VinylAddsALayer()
		{
			OpenCarTool("menu.car.vinyl.title");
			int layers = Car.selected.GetTemporaryAerography().GetLayers().Count;
			GameRun.Tap(GameRun.Find("AddButton"));
			GameRun.FramesUntil(() => false, 30);
			Assert.Equal(layers + 1, Car.selected.GetTemporaryAerography().GetLayers().Count);
			Assert.IsType<DB.GUI.Garage.Vinyl.LayerEditor.EditorTB>(shown);
		}

		/// <summary>
		/// The storage's chests partition opens the chests; its resources partition is greyed and
		/// answers no tap in this version (nothing builds a resources page).
		/// </summary>
		[Fact]
		public void StorageOpensTheChests()
		{
			GarageWithFirstCar();
			GameRun.Tap(GameRun.Find("StorageButton"));
			GameRun.FramesUntil(() => false, 30);
			var partitions = GameRun.FindAll("PartitionSelector");
			GameRun.Tap(partitions[2]);
			GameRun.FramesUntil(() => false, 30);
			Assert.IsType<DB.GUI.Garage.Storage.StorageTB>(shown);
			GameRun.Tap(partitions[0]);
			GameRun.FramesUntil(() => false, 30);
			Assert.IsType<DB.GUI.Garage.Storage.Chests.ChestsTB>(shown);
		}

		/// <summary>The garage with the car menu's tool of that tile open.</summary>
		static void OpenCarTool(string tile)
		{
			GarageWithFirstCar();
			GameRun.Tap(GameRun.Find("UpgradeButton"));
			GameRun.FramesUntil(() => false, 30);
			TapTile(tile);
		}
	}
}
