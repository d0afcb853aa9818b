using System.IO;
using System.Text;
using DB.Cars;
using DB.Physic;
using DB.Physic.Car;
using DB.Progress;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Cars loaded from their shipped definitions (Assets/Resources/carPrefabs, carsInstance),
	/// built in the scene and driven by the game's own physics (DB.Physic).
	/// </summary>
	public class CarPhysicsTests
	{
		const string Toyota = "carsInstance/dealer/a.toyota";

		/// <summary>
		/// What the start does before any car exists: Initialization opens the bundle registry and
		/// prepares paints and shaders, the profile is activated as ProfileMeneger does (its save
		/// is read, here none yet), and the progress load reads the car prefabs.
		/// </summary>
		static void PrepareGame()
		{
			LanteTra.BundleManager.Init();
			Car.PreparePaintsAndShaders();
			var auth = new LanteTra.Auth.AuthResult(LanteTra.Auth.AuthMethod.local, "car-tests", "car-tests", "carTests");
			GameProgress.SetTargetProfile(auth, Path.Combine(UnityEngine.Application.persistentDataPath, auth.profilePath));
			GameProgress.LoadFromDisk();
			CarPrefab.Init();
		}

		static Car LoadCar(string path, float finalGearSetting = 0)
		{
			PrepareGame();
			var definition = CarDefenition.ParceInstanceDefinitionFromResource(path);
			if (finalGearSetting != 0)
			{
				var settings = CarSettings.byDefault;
				var gearbox = settings.gearbox;
				gearbox.final = finalGearSetting;
				settings.gearbox = gearbox;
				definition.settings = new[] { settings };
			}
			return new Car(definition, null);
		}

		/// <summary>
		/// The start of a drag race: the suspension settles, the tyres are warm, full throttle and
		/// the shift into first.
		/// </summary>
		static void Launch(CarPhysic physic)
		{
			physic.Prewarm();
			physic.SetHeatingProgress(1);
			physic.control.throttle = 1;
			physic.gearBox.ChangeUp(true);
		}

		/// <summary>
		/// Runs frames at full throttle, 30 a second of 11 physics steps, shifting up at 97% of the
		/// rev limit when autoShift (as the race bots do). Returns the distance covered.
		/// </summary>
		static float Frames(CarPhysic physic, World world, int frames, bool autoShift = true)
		{
			float startZ = physic.position.z;
			for (int i = 0; i < frames; i++)
			{
				world.Update(11);
				var gbx = physic.gearBox;
				if (autoShift && !gbx.switching && gbx.clutch && gbx.gearIndex < gbx.gearCount
					&& physic.engine.currentRPM >= physic.engine.maxRPM * 0.97f)
					gbx.ChangeUp(true);
			}
			return physic.position.z - startZ;
		}

		static float Drive(CarPhysic physic, World world, float seconds, bool autoShift = true)
		{
			return Frames(physic, world, (int)System.Math.Round(seconds * 30), autoShift);
		}

		/// <summary>Acceleration over one frame divided by the engine torque.</summary>
		static float AccelerationPerTorque(CarPhysic physic, World world)
		{
			float v = physic.velocity.z;
			Frames(physic, world, 1, false);
			return (physic.velocity.z - v) / world.deltaTime / physic.engine.torque;
		}

		static int CountChildren(UnityEngine.Transform parent, string name)
		{
			int count = 0;
			for (int i = 0; i < parent.childCount; i++)
				if (parent.GetChild(i).name == name)
					count++;
			return count;
		}

		[Fact]
		public void CarFromDefinitionIsBuiltAndAcceleratesFromStandstill()
		{
			// The scene the car stands in, as a race environment holds it, in place of whatever
			// screen was current.
			LanteTra.Environment.ReplaceEnvironment(new LanteTra.Environment());
			LanteTra.Environment.UpdateCicle();
			var car = LoadCar(Toyota);
			var world = new World();
			var physic = new CarPhysic(car, world);
			// As the race prepares its members; the model's bundles arrive over the next frames.
			car.InitEffectSystem(1, false);
			car.InitModel(true, true, Car.LoadingType.oneMoment);
			physic.PrepareToRace();
			physic.CalculateOptimalRatio();
			for (int i = 0; i < 3; i++)
				LanteTra.Environment.UpdateCicle();
			Assert.NotNull(car.modelBody.gameObject);
			Assert.NotNull(car.modelCockpit.gameObject);
			// Each of the four wheels carries its rim, tyre and brakes.
			Assert.Equal(4, CountChildren(car.massCenterTransform, "wheel"));
			for (int i = 0; i < car.massCenterTransform.childCount; i++)
				if (car.massCenterTransform.GetChild(i).name == "wheel")
					Assert.Equal(3, car.massCenterTransform.GetChild(i).childCount);

			Launch(physic);
			float d1 = Drive(physic, world, 1f);
			float v1 = physic.velocity.z;
			// In first gear the engine turns with the driven wheels through gearbox and final drive,
			// and the push per unit of engine torque goes with the overall ratio.
			Assert.Equal(1, physic.gearBox.gearIndex);
			float first = physic.gearBox.gear;
			float wheelSpeed = physic.engine.currentRatio / first * (car.backWheel.radius + car.backWheel.tyreHeight);
			Assert.InRange(v1, wheelSpeed * 0.9f, wheelSpeed * 1.05f);
			float a1 = AccelerationPerTorque(physic, world);

			float d2 = Drive(physic, world, 2.5f);
			float v2 = physic.velocity.z;
			Assert.Equal(2, physic.gearBox.gearIndex);
			float a2 = AccelerationPerTorque(physic, world);
			float gearStep = physic.gearBox.gear / first;
			Assert.InRange(a2 / a1, gearStep * 0.85f, gearStep * 1.15f);

			// Nitro adds its torque on top of the curve while it lasts.
			physic.engine.EnableNitro();
			float d3 = Drive(physic, world, 1f, false);
			float v3 = physic.velocity.z;
			Assert.True(physic.engine.torque > physic.engine.maxTorque, "torque with nitro " + physic.engine.torque);
			Assert.InRange(physic.engine.nitroNormalCharge, 0.6f, 0.7f);

			Assert.True(v1 > 3f && v2 > v1 && v3 > v2, "speeds " + v1 + ", " + v2 + ", " + v3);
			Assert.True(d1 > 1f && d2 > d1 && d3 > d2 / 2.5f, "distances " + d1 + ", " + d2 + ", " + d3);
		}

		[Fact]
		public void ShorterGearingWinsEarly()
		{
			var carShort = LoadCar(Toyota, 1f);
			var worldShort = new World();
			var physicShort = new CarPhysic(carShort, worldShort);
			Launch(physicShort);
			float dShort = Drive(physicShort, worldShort, 1.5f);

			var carLong = LoadCar(Toyota, -1f);
			var worldLong = new World();
			var physicLong = new CarPhysic(carLong, worldLong);
			Launch(physicLong);
			float dLong = Drive(physicLong, worldLong, 1.5f);

			Assert.True(physicShort.gearBox.gear > physicLong.gearBox.gear);
			Assert.True(dShort > dLong, "short " + dShort + " long " + dLong);
		}

		[Fact]
		public void UpgradeChangesPower()
		{
			var car = LoadCar(Toyota);
			int power = car.GetCarScores().power;
			float maxTorque = new CarPhysic(car, new World()).engine.maxTorque;
			// The intake (1) and the exhaust (2) are open from the start; the camshaft (3) is linked to the exhaust.
			Assert.True(car.CheckUpgradeAvailable(1));
			Assert.True(car.CheckUpgradeAvailable(2));
			Assert.False(car.CheckUpgradeAvailable(3));

			car.InstallUpgrade(1);
			Assert.True(car.GetUpgradeState(1));
			// The intake's engine line in the car's data: +12 on the curve's top.
			Assert.Equal(maxTorque + 12f, new CarPhysic(car, new World()).engine.maxTorque, 1);
			Assert.True(car.GetCarScores().power > power);
		}

		[Fact]
		public void GearShiftsAtRevLimit()
		{
			var car = LoadCar(Toyota);
			var world = new World();
			var physic = new CarPhysic(car, world);
			Launch(physic);
			Drive(physic, world, 3f, false);
			// Held in first: the limiter holds the engine at the cutoff and takes its torque away,
			// so the car stays at the speed first gear allows.
			Assert.Equal(1, physic.gearBox.gearIndex);
			Assert.InRange(physic.engine.currentRPM, physic.engine.maxRPM * 0.97f, physic.engine.maxRPM * 1.02f);
			Assert.True(physic.engine.torque < physic.engine.maxTorque * 0.2f, "torque at the limiter " + physic.engine.torque);
			float first = physic.gearBox.gear;
			float rpmBefore = physic.engine.currentRPM;

			physic.gearBox.ChangeUp(true);
			Frames(physic, world, 1, false);
			// In second the engine turns slower by the step between the gears, and pulls again.
			Assert.Equal(2, physic.gearBox.gearIndex);
			float gearStep = physic.gearBox.gear / first;
			Assert.InRange(physic.engine.currentRPM / rpmBefore, gearStep * 0.95f, gearStep * 1.05f);
			Assert.True(physic.engine.torque > physic.engine.maxTorque * 0.8f, "torque in second " + physic.engine.torque);
		}

		[Fact]
		public void ShiftDownFromNeutralEngagesReverse()
		{
			var car = LoadCar(Toyota);
			var world = new World();
			var physic = new CarPhysic(car, world);
			physic.Prewarm();
			physic.control.throttle = 1;

			physic.gearBox.ChangeDown();
			Frames(physic, world, 30, false);

			// Reverse is first gear turned the other way, with the clutch in.
			Assert.Equal(-1, physic.gearBox.gearIndex);
			Assert.True(physic.gearBox.clutch);
			Assert.True(physic.gearBox.gear < 0, "gear " + physic.gearBox.gear);
		}

		[Fact]
		public void StylingIsSavedAndLoaded()
		{
			// As the garage's paint and vinyl tools do: a temporary paint and layer, then applied.
			var car = LoadCar(Toyota);
			car.paint_Body_Temporary = Paint.GetSample(203).Clone();
			car.ApplayPaintBody();
			car.GetTemporaryAerography().CreateLayer(DB.Cars.Aero.Side.left)
				.SetParams(DB.Cars.Aero.VinylPartition.primitives, 1)
				.SetPosition(new UnityEngine.Vector2(0.25f, 0.5f))
				.SetMainColor(new UnityEngine.Color32(200, 30, 40, 255));
			car.ApplayAerograophy();

			// The progress saves each owned car with ToJSON and loads it back through Parce.
			var json = new StringBuilder();
			car.ToJSON(json);
			var loaded = CarDefenition.Parce(LanteTra.DataProcess.Json.Parse(json.ToString()) as System.Collections.Generic.Dictionary<string, object>);
			Assert.Equal(car.prefab.model, loaded.model);
			Assert.Equal("Celica", loaded.name);

			var clone = new Car(loaded, null);
			Assert.Equal(203, clone.paint_Body.sample);
			Assert.Equal(DB.PaintPartition.mate, clone.paint_Body.paintPartition);
			var layer = Assert.Single(clone.GetTemporaryAerography().GetLayers());
			Assert.Equal(DB.Cars.Aero.Side.left, layer.side);
			Assert.Equal(DB.Cars.Aero.VinylPartition.primitives, layer.partition);
			Assert.Equal(1, layer.id);
			Assert.Equal(0.25f, layer.position.x, 3);
			Assert.Equal(200, layer.mainColor.r);
		}

		[Fact]
		public void CarIsSavedAndLoadedWhereTheDecimalMarkIsAComma()
		{
			// A device whose language writes a quarter as 0,25.
			var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
			comma.NumberFormat.NumberDecimalSeparator = ",";
			var culture = System.Globalization.CultureInfo.CurrentCulture;
			System.Globalization.CultureInfo.CurrentCulture = comma;
			try
			{
				// A final drive set in the garage, a vinyl layer, and the drag history an owned car keeps.
				var car = LoadCar(Toyota, 3.75f);
				car.InitBlankHistory();
				car.GetTemporaryAerography().CreateLayer(DB.Cars.Aero.Side.left)
					.SetParams(DB.Cars.Aero.VinylPartition.primitives, 1)
					.SetPosition(new UnityEngine.Vector2(0.25f, 0.5f));
				car.ApplayAerograophy();

				var json = new StringBuilder();
				car.ToJSON(json);
				var loaded = CarDefenition.Parce(LanteTra.DataProcess.Json.Parse(json.ToString()) as System.Collections.Generic.Dictionary<string, object>);
				Assert.Equal(3.75f, loaded.settings[0].gearbox.final, 3);
				Assert.Equal(car.historyDragTime, loaded.historyDrag402);

				var clone = new Car(loaded, null);
				var layer = Assert.Single(clone.GetTemporaryAerography().GetLayers());
				Assert.Equal(0.25f, layer.position.x, 3);
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentCulture = culture;
			}
		}
	}
}
