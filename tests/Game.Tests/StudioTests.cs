using System;
using System.IO;
using DB.Cars;
using DB.Environments.PhotoStudio;
using LanteTra;
using UnityEngine;
using UnityEngine.XR.ARFoundation;
using Xunit;
using Environment = LanteTra.Environment;

namespace Game.Tests
{
	public class StudioTests : IDisposable
	{
		public void Dispose()
		{
			GameRun.ClearScreens();
		}

		static Player.Host host;

		/// <summary>
		/// A new game's garage with its first car and the photo icon shown (the roulette flag the
		/// training sets at its second ladder step), then the studio selector from the photo icon; the
		/// camera not yet permitted.
		/// </summary>
		static void StudioSelectorFromTheGarage()
		{
			UniAndroidPermission.granted.Clear();
			host = GameRun.AtProfileSelect();
			GameRun.NewProfile();
			DB.Progress.GameProgress.SetFlag(DB.Progress.ProgressFlag.rouletteAvailable);
			Car.AddToOwning(new Car(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.cobalt", null, -1), null));
			DB.Environments.OwnerGarage.LoadGarage(null);
			Assert.True(GameRun.FramesUntil(() => Environment.current is DB.Environments.OwnerGarage && OnScreen("PhotoIcon Photo") != null, 600));
			GameRun.FramesUntil(() => false, 60);
			for (int i = 0; i < 5 && OnScreen("ActionButton") != null; i++)
			{
				GameRun.Tap(OnScreen("ActionButton"));
				GameRun.FramesUntil(() => false, 60);
			}
			GameRun.Tap(OnScreen("PhotoIcon Photo").transform.GetChild(0).gameObject);
			Assert.True(GameRun.FramesUntil(() => Environment.current is StudioEnvironment && OnScreen("StudioSelector") != null, 60));
		}

		/// <summary>
		/// The first active object of that name that the screen shows, by its own rectangle or its
		/// first child's (not one an earlier test's screen left).
		/// </summary>
		static GameObject OnScreen(string name)
		{
			foreach (var go in GameObject.live)
			{
				if (go.name != name || !go.activeInHierarchy)
					continue;
				Rect? rect = Player.Host.ScreenRect(go) ?? (go.transform.childCount > 0 ? Player.Host.ScreenRect(go.transform.GetChild(0).gameObject) : null);
				if (rect != null && rect.Value.Overlaps(new Rect(0, 0, Player.Host.ScreenWidth, Player.Host.ScreenHeight)))
					return go;
			}
			return null;
		}

		/// <summary>The car the studio placed: the car model under the studio's area holder.</summary>
		static Transform StudioCar()
		{
			Transform holder = GameRun.Find("areaHolder").transform.GetChild(0);
			return holder.GetChild(0);
		}

		static float Pitch(Transform car)
		{
			return Mathf.DeltaAngle(0f, car.localRotation.eulerAngles.x);
		}

		/// <summary>
		/// The garage studio places the player's car; the tilt tool's slider tilts it one way at its
		/// right end and the other way at its left; the capture button writes the photo it shares.
		/// </summary>
		[Fact]
		public void GarageStudioTiltsThePlayersCarAndCapturesAPhoto()
		{
			StudioSelectorFromTheGarage();
			// The middle card is the garage studio; the car's tool tab follows its placed car.
			host.Tap(640, 360);
			GameRun.FramesUntil(() => false, 90);
			Transform car = StudioCar();
			GameObject holder = car.parent.gameObject;
			Assert.Equal("car DB.Cars.Car", car.name);
			float settled = Pitch(car);

			// The fourth tool (tilt), beside the Cars tab and the car's tab, then its first slider near
			// each end.
			host.Tap(845, 26);
			GameRun.FramesUntil(() => false, 30);
			Assert.NotNull(GameRun.Find("TurnTool"));
			host.Tap(590, 195);
			GameRun.FramesUntil(() => false, 60);
			Assert.True(Pitch(car) > settled + 0.2f);
			host.Tap(250, 195);
			GameRun.FramesUntil(() => false, 60);
			Assert.True(Pitch(car) < settled - 0.2f);

			string photo = Path.Combine(UnityEngine.Application.temporaryCachePath, "shareImage.png");
			if (File.Exists(photo))
				File.Delete(photo);
			GameRun.Tap(OnScreen("PhotoCaptureButton"));
			byte[] png = File.ReadAllBytes(photo);
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { png[0], png[1], png[2], png[3] });

			// Back closes the tool, the car's tab, the studio (its capture button with it), then the
			// selector: the garage again, with nothing of the studio left.
			for (int i = 0; i < 6 && OnScreen("StudioSelector") == null; i++)
				host.Back();
			Assert.Null(OnScreen("PhotoCaptureButton"));
			for (int i = 0; i < 6 && !(Environment.current is DB.Environments.OwnerGarage); i++)
				host.Back();
			Assert.IsType<DB.Environments.OwnerGarage>(Environment.current);
			Assert.True(holder == null);
		}

		/// <summary>
		/// On an AR device (the stand-in's setting): the AR studio's session sees the floor, the car
		/// follows it under the screen's centre, and the place button places it there: the place
		/// button gives way to the capture button.
		/// </summary>
		[Fact]
		public void ARStudioOnAnARDevicePlacesTheCarOnTheFloorItSees()
		{
			ARSubsystemManager.Reset();
			System.Environment.SetEnvironmentVariable("AR_DEVICE", "1");
			try
			{
				StudioSelectorFromTheGarage();
				host.Tap(352, 360);
				GameRun.FramesUntil(() => false, 30);
				GameRun.Tap(OnScreen("NotificationButtonBlue"));
				Assert.True(GameRun.FramesUntil(() => OnScreen("NotificationButtonGreen") != null, 90));
				Assert.Null(OnScreen("PhotoCaptureButton"));
				GameRun.Tap(OnScreen("NotificationButtonGreen"));
				GameRun.FramesUntil(() => false, 30);

				var origin = GameRun.Find("AR_SessionOriginHolder").GetComponent<ARSessionOrigin>();
				// The studio's car is the newest holder (an earlier test's studio may leave its own).
				var holders = GameRun.FindAll("carHolder");
				Vector3 car = holders[holders.Count - 1].transform.position;
				Assert.Equal(origin.GetComponentInChildren<ARPlane>().transform.position.y, car.y, 3);
				Vector3 onScreen = origin.camera.WorldToScreenPoint(car);
				Assert.Equal(640f, onScreen.x, 1);
				Assert.Equal(360f, onScreen.y, 1);
				Assert.Null(OnScreen("NotificationButtonGreen"));
				Assert.NotNull(OnScreen("PhotoCaptureButton"));
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("AR_DEVICE", null);
			}
		}

		/// <summary>
		/// This machine has no AR device: the AR studio starts its session, the device reports
		/// Unsupported, and the studio hands over to the camera-only studio, which places the car and
		/// says that AR is not supported.
		/// </summary>
		[Fact]
		public void ARStudioWithoutAnARDeviceFallsBackToTheCameraStudio()
		{
			ARSubsystemManager.Reset();
			StudioSelectorFromTheGarage();
			// The first card is the AR studio; it asks for the camera first.
			host.Tap(352, 360);
			GameRun.FramesUntil(() => false, 30);
			GameRun.Tap(OnScreen("NotificationButtonBlue"));
			Assert.True(GameRun.FramesUntil(() => GameRun.Find("XRSimpleToolkit") != null, 90));
			GameRun.FramesUntil(() => false, 30);

			Assert.Null(GameRun.Find("AR_SessionHolder"));
			Assert.Equal(ARSystemState.None, ARSubsystemManager.systemState);
			Assert.NotNull(GameRun.Find("CarControlTab"));
			Assert.NotNull(OnScreen("PhotoCaptureButton"));
		}
	}
}
