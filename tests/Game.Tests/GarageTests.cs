using System;
using DB.Cars;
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
			host = GameRun.AtProfileSelect();
			GameRun.NewProfile();
			// The first car as the first-car choice gives it, then the garage the choice builds.
			Car.AddToOwning(new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.cobalt", null, -1), null));
			DB.Environments.OwnerGarage.LoadGarage(null);
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.OwnerGarage && GameRun.Find("UpgradeButton") != null, 600));
			GameRun.FramesUntil(() => false, 60);
			// The training's windows are read and closed, as a player does.
			for (int i = 0; i < 5 && GameRun.Find("ActionButton") != null; i++)
			{
				GameRun.Tap(GameRun.Find("ActionButton"));
				GameRun.FramesUntil(() => false, 60);
			}
			GarageMainMenu.current.EnableButtons(true, true, true, true, true, true, true);
			shown = null;
			DB.Events.Manager.onGarageToolkitChanged -= Shown;
			DB.Events.Manager.onGarageToolkitChanged += Shown;
		}

		static void Shown(DB.Events.Garage_ToolkitChanged evnt)
		{
			shown = evnt.toolkit;
		}

		/// <summary>Taps a menu tile where a person taps it: its caption's top half.</summary>
		static void TapTile(string name)
		{
			GameObject caption = GameRun.Find("Rect " + name).transform.GetChild(0).gameObject;
			UnityEngine.Rect rect = Player.Host.ScreenRect(caption).Value;
			host.Tap(rect.center.x, rect.yMax + 20);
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
			Assert.NotNull(GameRun.Find("Rect menu.car.settings.gearbox"));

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
	}
}
