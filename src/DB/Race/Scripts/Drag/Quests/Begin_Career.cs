/*
 * Runs a scripted tutorial drag race. The player is coached through tire heating, launch, two gear
 * shifts and nitro, mostly by lowering `environment.timeScale` until the player acts, and the race
 * is framed by dialogs and replayed animations. `LoadResource` prepares the three dialogs, and
 * `SetEnvironment` builds the cars, race members, animators and script camera. `EnteryPoint`
 * starts the intro, and after that animation events, race state changes and the per-frame `Update`
 * drive every step. Tutorial stages share the `helpUpdate` delegate plus `infoWindow` and
 * `tapIcon`: each stage replaces the delegate and removes the prompt it showed. `Complite` tears
 * the race down and reports success.
 */
using System;
using System.Collections.Generic;
using DB.Cars;
using DB.Cars.Animator;
using DB.GUI;
using DB.GUI.Tutorial;
using DB.Physic.Car;
using DB.Race.Bots.Drag.Quest;
using DB.Race.Drag;
using DB.Race.Scripts.Drag.Quests;
using LanteTra;
using LanteTra.DataProcess;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;
using Application = LanteTra.Application;
using DB.GUI.Cameras;
using DB.ImageEffect;
using DB.Progress.MetaData;
using Animations = LanteTra.UI.Animations;

namespace DB.Race.Scripts.Drag.Quests
{
	public class Begin_Career:_Base
	{
		/// <summary>
		/// `testingVariant` is fixed to Charger before the switch, so only that branch runs here
		/// and again in `SetEnvironment`. The two branches parse identical key data.
		/// </summary>
		public Begin_Career (DB.Race.Drag.Drag_Quest race) : base (race){
			this.testingVariant = TestingVariant.Charger;

			// `timeCurve` maps the normalized distance to the optimal shift point onto a time
			// scale in the gear-shift prompts. `offsetByProgress` maps player z onto the
			// opponent's z offset in `worldBeforeSinch`.
			timeCurve = Common.CurveDeserealize ("0:0.04:0.06938116:0.06938116;1:1:2.42914:2.42914");
			switch (testingVariant) {
			case TestingVariant.ToyotaGT86:
				offsetByProgress = Common.CurveDeserealize ("0:0:0.004035915:0.004035915;30.56822:2.394129:-0.0003465211:-0.0003465211;107.1387:-1.008587:-0.0005960464:-0.0005960464;199.9037:1.948957:0.03909474:-0.004088007;308.7313:-1.534129:-0.00372529:-0.00372529;404:0:0.01828043:0.01828043;470:1.25:0.01357821:0.01357821");
				break;
			case TestingVariant.Charger:
				offsetByProgress = Common.CurveDeserealize ("0:0:0.004035915:0.004035915;30.56822:2.394129:-0.0003465211:-0.0003465211;107.1387:-1.008587:-0.0005960464:-0.0005960464;199.9037:1.948957:0.03909474:-0.004088007;308.7313:-1.534129:-0.00372529:-0.00372529;404:0:0.01828043:0.01828043;470:1.25:0.01357821:0.01357821");
				break;
			}
		}

		/// <summary>
		/// Selects which player and opponent car definitions are loaded and which offset curve is
		/// parsed.
		/// </summary>
		enum TestingVariant
		{
			ToyotaGT86,
			Charger
		}
		/// <summary>
		/// Retry number written to the nitro metric before incrementing, so the first retry is
		/// reported as 1.
		/// </summary>
		int nitroRetrayCount = 1;
		/// <summary>
		/// Per-frame tutorial callback run by `Update` with the frame delta. Each coaching stage
		/// assigns its own closure, and setting it to null ends coaching until the next stage
		/// installs one.
		/// </summary>
		Action<float> helpUpdate;

		/// <summary>
		/// Two scenery cars whose x/z position and yaw `Update` forces each frame during
		/// `script_1`. `carsPosition` and `carsRotation` are read by the same index i.
		/// </summary>
		Car[] cars;
		Vector3[] carsPosition;
		float[] carsRotation;
		Handled scriptCamera;
		AnimationCurve timeCurve;
		/// <summary>
		/// Evaluated at the player's z position to give the opponent's z offset.
		/// </summary>
		AnimationCurve offsetByProgress;

		SerializedAnimator playerAnimation;
		SerializedAnimator enemyAnimation;
		CameraAnimation cameraAnimation_1;
		TestingVariant testingVariant;

		DialogWindow dialog_1;
		DialogWindow dialog_2;
		DialogWindow dialog_3;

		/// <summary>
		/// Baseline frame count and real time captured in `EnteryPoint`, used to compute the
		/// average frame rate when the first dialog starts.
		/// </summary>
		int animationStartFrame;
		float animationStartTime;

		InfoWindow infoWindow;
		Action_Tap tapIcon;
		SecureCamera cameraEffect;
		/// <summary>
		/// Ensures the nitro prompt, UI and event subscription are set up only once in
		/// `StartNitroCheck`.
		/// </summary>
		bool nitroInfoInited;

		Element secureCamGUI;
		/// <summary>
		/// Set once the flash has played past z 401, so it plays a single time.
		/// </summary>
		bool cameraShot;
		/// <summary>
		/// Full-screen fade overlay. `Update` creates it only while null, `SwitchToCamera` assigns
		/// a new one, and `script_2`/`script_3` fade it out.
		/// </summary>
		Element shaderPlane;


		/// <summary>
		/// Dialogs are created in a chain: each `DialogWindow` callback creates the next, and
		/// `compliteCB` is handed to the third. The caller therefore continues only after all three
		/// exist. The `quest_1` atlas is locked here for the camera GUI and unlocked in `Remove`.
		/// </summary>
		public override void LoadResource (Action compliteCB)
		{
			MusicManager.Disable (true);
			base.LoadResource (() => {
				MusicManager.correntVolume = 0.4f;
				dialog_1 = new DialogWindow ("region_1/startCarier.into", () => {
					Atlas.LockTemporary ("texture/gui/atlas/quest_1/", "quest_1");
					dialog_2 = new DialogWindow ("region_1/startCarier.second", () => {
						dialog_3 = new DialogWindow("region_1/startCarier.third", compliteCB);
					});
				});
			});
		}

		/// <summary>
		/// Builds the scene: two scenery cars, then the player and opponent members with scripted
		/// animators and a bot, and a camera animation that drives the script camera.
		/// </summary>
		public override void SetEnvironment (Environments.Race environment)
		{
			base.SetEnvironment (environment);

			cars = new Car[2];
			cars [0] = new Car (CarDefenition.ParceInstanceDefinitionFromResource ("carsInstance/region/a/script/begin.carera.other_1"), environment);
			cars [1] = new Car (CarDefenition.ParceInstanceDefinitionFromResource ("carsInstance/region/a/script/begin.carera.other_2"), environment);


			for (int i = 0; i < cars.Length; i++) {
				Car c = cars [i];
				// Each scenery car is registered with the environment before its model is
				// initialized.
				environment.RegisterCar (c);
				c.InitModel ();
			}

			carsPosition = new Vector3[] {
				new Vector3 (-11.89f, 0, -67.5f),
				new Vector3 (-15.7f, 0, -65.3f),
			};

			carsRotation = new float[] {
				16.9f,
				355.7f,
				35.2f,
			};


			// This local shadows the field, and the next lines install it as the active camera
			// controller and keep it in the field for later states.
			Handled scriptCamera = new Handled ("quest.beginCareer");
			environment.cameraController = scriptCamera;
			this.scriptCamera = scriptCamera;
				
			RaceMember playerMember = new RaceMember (0);
			RaceMember opponentMember = new RaceMember (1);

			switch (testingVariant) {
			case TestingVariant.ToyotaGT86:
				playerMember.car = new Car (CarDefenition.ParceInstanceDefinitionFromResource ("carsInstance/region/a/script/begin.carera.player"), environment);
				opponentMember.car = new Car (CarDefenition.ParceInstanceDefinitionFromResource ("carsInstance/region/a/script/begin.carera.opponent"), environment);
				break;
			case TestingVariant.Charger:
				playerMember.car = new Car (CarDefenition.ParceInstanceDefinitionFromResource ("carsInstance/region/a/script/begin.carera.player_v2"), environment);
				opponentMember.car = new Car (CarDefenition.ParceInstanceDefinitionFromResource ("carsInstance/region/a/script/begin.carera.opponent_v2"), environment);
				break;
			}

			// The player is registered as the controlled member (true), the opponent as not
			// controlled (false).
			race.RegisterMember (playerMember, true);

			var playerAnimationJson = Json.Parse (UnityEngine.Resources.Load<TextAsset>("car_animation/region1/quest/beginCareer.init").text) as Dictionary<string,object>;
			SerializedAnimator playerAnimation = SerializedAnimator.ParseJSON (playerAnimationJson);
			// Events from the intro animation ("dialog_1", "heating") are handled by
			// `PlayerCarAnimtionCB`.
			playerAnimation.eventProcessing += PlayerCarAnimtionCB;

			playerMember.car.animator = playerAnimation;


			this.enemyAnimation = SerializedAnimator.ParseJSON(Json.Parse (UnityEngine.Resources.Load<TextAsset>("car_animation/region1/quest/beginCareer.opponent").text) as Dictionary<string,object>);

			race.RegisterMember (opponentMember, false);
			opponentMember.car.animator = enemyAnimation;

			// The opponent's intro animator removes itself when complete.
			enemyAnimation.eventProcessing += SerializedAnimator.RemoveAfterComplite;

			race.bots = new DB.Race.Bots.Bot[] { new Intro (opponentMember, race) };

			var j = Json.Parse (UnityEngine.Resources.Load<TextAsset> ("camera_animation/region_1/script/intro").text) as Dictionary<string,object>;
			// The camera animation is prepared against this environment and physics world and
			// drives `scriptCamera`.
			cameraAnimation_1 = CameraAnimation.ParseJSON (j).Prepare (this.environment, race.world).SetCameraController (scriptCamera);
			cameraAnimation_1.eventProcessing += CameraAnimation.DefaultCameraEvents;


		}


		/// <summary>
		/// Subscribed to the player's `onHeatingPreparing` in `EnteryPoint`, it sets the heating
		/// parameter `baseWidth` to 20.
		/// </summary>
		void HeatingPrepare(ref HeatingParams param){
			param.baseWidth = 20;
		}

		/// <summary>
		/// Enters `script_1`, where `Update` pins the scenery cars, and records the frame-rate
		/// baseline. After 0.1 s it plays the player animation and holds the opponent animation
		/// sampled at 1 and paused until the first dialog closes. It also anchors the intro camera
		/// to the player's mass center and starts the player's effects.
		/// </summary>
		public override void EnteryPoint ()
		{
			race.SetState (RaceState.script_1);


			animationStartFrame = UnityEngine.Time.frameCount;
			animationStartTime = UnityEngine.Time.realtimeSinceStartup;

			new Timer (0.1f, () =>
			{
				race.playerControllMember.car.animator.Play () ;

				enemyAnimation.Sample (1f);
				enemyAnimation.Pause ();
				cameraAnimation_1.relativeAnchor = race.playerControllMember.car.massCenterTransform;


				cameraAnimation_1.Play ();

				race.playerControllMember.car.effectSystem.Start(environment);
				race.playerControllMember.onHeatingPreparing += HeatingPrepare;
			}, "Quest_Begin_Career.EnteryPoint");
		}

		/// <summary>
		/// "dialog_1" freezes the intro for the first dialog; "heating" hands over to the heating
		/// phase.
		/// </summary>
		void PlayerCarAnimtionCB(SerializedAnimator animation, string evnt){
			if (evnt == "dialog_1") {
				int frameCount = UnityEngine.Time.frameCount - animationStartFrame;
				float time = UnityEngine.Time.realtimeSinceStartup - animationStartTime;
				// Average frames per real second since `EnteryPoint`; for example 300 frames over
				// 10 s gives 30. The int cast truncates.
				int fr = (int)( frameCount/time);
				Metrics.LogEvent ("quests", new MetricEventParam ("training", new MetricEventParam ("begin", new MetricEventParam ("frameRate", fr))));
				
				GameMetaData.milestones.Reach ("TrainRace.StartDialog");
				
				// Engine effects, player animation and camera animation are paused together so the
				// dialog shows over a still scene.
				race.playerControllMember.car.effectSystem.engine.Desable ();
				animation.Pause ();
				cameraAnimation_1.Pause ();
				dialog_1.BindEvents ((code) => {
					// After the dialog closes, engine effects and both animations resume at 1.1 s,
					// then effects restart and the opponent animation starts at 1.4 s.
					new Timer (1.1f, () => {
						race.playerControllMember.car.effectSystem.engine.Endable ();
						animation.Play ();
						cameraAnimation_1.Play ();
					}, "Quest_Begin_Career.PlayerCarAnimtionCB_N1");
					new Timer (1.4f, ()=>
					{
						race.playerControllMember.car.effectSystem.Start(environment);
						enemyAnimation.Play ();
					}, "Quest_Begin_Career.PlayerCarAnimtionCB_N2");
				}).Start ();
			} else if (evnt == "heating") {
				// The player's animator is cleared before heating starts. The throttle tutorial
				// appears 1.25 s later.
				race.playerControllMember.car.animator = null;
				drag_race.StartHeating (0).gui.HideSkipButton ();
				new Timer (1.25f, ShowTutorial_1, "Quest_Begin_Career.heating");
			}
		}
			

		/// <summary>
		/// Throttle coaching during tire heating. The closure keeps its own state (`thinkTimer`,
		/// `thinkAlert`, `helpState`) between frames and removes itself once heating progress
		/// reaches 0.75.
		/// </summary>
		void ShowTutorial_1(){
			InfoWindow window = new InfoWindow ();
			infoWindow = window;

			window.SetText (Localization.GetString ("training.beginning.heating.throttle"), 0.9f);
			window.SetArrow (ArrowSide.right, ArrowPosition.middle);

			window.Style ("right:0.4sh;bottom:0.48sh;");

			tapIcon = new Action_Tap ().Style ("bottom:0.65sh;right:0.32sh;").AppendToRoot () as Action_Tap;

			float thinkTimer = 0;
			bool thinkAlert = false;

			HeatingHelpState helpState = HeatingHelpState.none;

			GameMetaData.milestones.Reach ("TrainRace.HeatBegin");

			helpUpdate = (float dT)=>{
				// The tap hint and first text are dropped as soon as the heating ratio passes
				// 0.05.
				if (tapIcon != null && drag_race.heating.currentRatio > 0.05f) {
					tapIcon.Remove ();
					tapIcon = null;

					window.Hide ();
				}


				// Over warning when the ratio exceeds optimal plus zone plus 0.075 with throttle
				// above half; the low case mirrors it below optimal minus zone minus 0.075. With
				// optimal 0.6 and zone 0.1 the thresholds are 0.775 and 0.425. `helpState` makes
				// the text change only on transitions.
				if (drag_race.heating.currentRatio>drag_race.heating.optimalRation+drag_race.heating.optimalZone+0.075f && drag_race.heating.throttle>0.5f) {
					if (helpState != HeatingHelpState.over) {
						window.Show ();
						window.SetText (Localization.GetString ("training.beginning.heating.dropThrottle"), 1.05f).SetTextColor (Color.red);
						helpState = HeatingHelpState.over;
					}
					// Time slows by 3×`Time.deltaTime` per frame down to a floor of 0.05. At 60
					// fps that is about 0.05 per frame, reaching the floor in roughly 19 frames.
					environment.timeScale -= UnityEngine.Time.deltaTime*3;
					if (environment.timeScale < 0.05f)
						environment.timeScale = 0.05f;
				} else if (drag_race.heating.currentRatio<drag_race.heating.optimalRation-drag_race.heating.optimalZone-0.075f && drag_race.heating.throttle<0.5f) {
					if (helpState != HeatingHelpState.low) {
						window.Show ();
						window.SetText (Localization.GetString ("training.beginning.heating.pressThrottle"), 1.05f).SetTextColor (Color.red);
						helpState = HeatingHelpState.low;
					}
					environment.timeScale -= UnityEngine.Time.deltaTime*3;
					if (environment.timeScale < 0.05f)
						environment.timeScale = 0.05f;
				} else {
					if (helpState != HeatingHelpState.none) {
						window.Hide ();
						helpState = HeatingHelpState.none;
					}
					environment.timeScale = 1f;
				}

				// While progress is below 0.75, `timeLast` is held at 5 so the heating timer
				// cannot expire. At 0.75 or above the closure clears itself and restores time, but
				// the rest of this call still runs.
				if (drag_race.heating.maximumProgress < 0.75f) {
					drag_race.heating.timeLast = 5;
				} else {
					this.helpUpdate = null;
					GameMetaData.milestones.Reach ("TrainRace.HeatComplited");
					Metrics.LogEvent ("quests", new MetricEventParam ("training", new MetricEventParam ("begin", "heat.complited")));
					
					window.RemoveInfo ();
					environment.timeScale = 1f;
				}

				thinkTimer += dT;
				// The slow-player metric is logged once, when accumulated delta passes 18 s before
				// progress reaches 0.75.
				if (drag_race.heating.maximumProgress < 0.75f && thinkTimer > 18 && thinkAlert == false) {
					thinkAlert = true;
					Metrics.LogEvent ("quests", new MetricEventParam ("training", new MetricEventParam ("begin", "heat.slowpoke")));
				}
			};
		}
		/// <summary>
		/// Launch coaching, started on `startPrepare`. `stateTime` is zeroed every frame until the
		/// player keeps the engine ratio at or above optimal minus zone for more than 0.75 s. It is
		/// then set to 1.75 and the prompt is removed. `optimelTime` is not reset when the ratio
		/// drops, so the 0.75 s may be split across several stretches.
		/// </summary>
		void ShowTutorial_Start(){
			InfoWindow window = new InfoWindow ();
			infoWindow = window;

			window.SetText (Localization.GetString ("training.beginning.starting.ratios"), 0.7f);
			window.SetArrow (ArrowSide.bottom, ArrowPosition.middle);

			window.Style ("center:0.0sh;bottom:0.30sh;");

			tapIcon = new Action_Tap ().Style ("bottom:0.65sh;right:0.32sh;").AppendToRoot () as Action_Tap;

			CarPhysic phys = drag_race.playerControllMember.physic;
			OptimalSwitchingData oprimalData = phys.gearBox.optimarRatios;

			float optimelTime = 0;

			helpUpdate = (float dT)=>{

				stateTime = 0;
				if (phys.engine.currentRatio >= oprimalData.optimalRatios - oprimalData.optimalZone) {
					optimelTime += dT;
					if (optimelTime > 0.75f) {
						if (tapIcon != null) {
							tapIcon.Remove ();
							tapIcon = null;
						}
						this.helpUpdate = null;
						window.RemoveInfo ();
						infoWindow = null;	

						this.stateTime = 1.75f;
					}
				}
			};
		}
		/// <summary>
		/// Subscribed to `onSwitchEnd` at `inProgress`. After gear index 1 or 2, it installs a
		/// closure with f = (optimal − current ratio) / window. The window is goodZone×0.85 for
		/// gear 1 and optimalZone×0.6 for gear 2. For example, optimal 0.9, current 0.8 and
		/// goodZone 0.2 give f = 0.1/0.17 ≈ 0.59.
		/// </summary>
		void PlayerFirstGearChanged(GearBox gbx){
			if (gbx.gearIndex == 1) {
				OptimalSwitchingData optimal = gbx.optimarRatios;
				Engine engine = race.playerControllMember.physic.engine;
				DB.Physic.World world = race.world;

				// Narrower screens (aspect below 1.4) put the tap hint at 0.3 sh from the right
				// and point the arrow at the end instead of the middle.
				float horOffset = LanteTra.UI.GUI.aspectRation < 1.4f ? 0.3f : 0.495f;

				helpUpdate = (float dT)=>{
					float f = (optimal.optimalRatios - engine.currentRatio) / (optimal.goodZone * 0.85f);

					// The shift prompt and gearbox UI are created once f reaches 1, guarded by
					// `infoWindow` being null. From then on time follows `timeCurve` of f every
					// frame.
					if (f <= 1 && infoWindow == null) {
						InfoWindow window = new InfoWindow ();
						infoWindow = window;

						window.SetText (Localization.GetString ("training.beginning.shifting"), 0.5f);
						window.SetArrow (ArrowSide.bottom, (LanteTra.UI.GUI.aspectRation < 1.4f) ? ArrowPosition.end : ArrowPosition.middle);

						window.Style ("right:0.151sh;bottom:0.41sh;");

						// `InvariantCulture` keeps a period as the decimal separator in the style
						// string on any locale.
						tapIcon = new Action_Tap ().Style ("bottom:0.29sh;right:"+horOffset.ToString (System.Globalization.CultureInfo.InvariantCulture)+"sh;").AppendToRoot () as Action_Tap;

						dragInterface.ShowGearbox ();
					}

					environment.timeScale = timeCurve.Evaluate (f);

				};
			}

			if (gbx.gearIndex == 2) {
				OptimalSwitchingData optimal = gbx.optimarRatios;
				Engine engine = race.playerControllMember.physic.engine;
				DB.Physic.World world = race.world;

				float horOffset = LanteTra.UI.GUI.aspectRation < 1.4f ? 0.3f : 0.495f;

				helpUpdate = (float dT)=>{
					float f = (optimal.optimalRatios - engine.currentRatio) / (optimal.optimalZone * 0.6f);

					if (f <= 1 && infoWindow == null) {
						InfoWindow window = new InfoWindow ();
						infoWindow = window;

						window.SetText (Localization.GetString ("training.beginning.shifting"), 0.5f);
						window.SetArrow (ArrowSide.bottom, (LanteTra.UI.GUI.aspectRation < 1.4f) ? ArrowPosition.end : ArrowPosition.middle);

						window.Style ("right:0.151sh;bottom:0.41sh;");

						tapIcon = new Action_Tap ().Style ("bottom:0.29sh;right:"+horOffset.ToString (System.Globalization.CultureInfo.InvariantCulture)+"sh;").AppendToRoot () as Action_Tap;

						dragInterface.ShowGearbox ();
					}

					environment.timeScale = timeCurve.Evaluate (f);
				};
			}
		}

		/// <summary>
		/// Runs 1 s after the return animation completes. When the second dialog closes,
		/// `SwitchToCamera` follows 1 s later.
		/// </summary>
		void ShowSecondDialog(){
			
			dialog_2.BindEvents ((c) => {
				new Timer (1, SwitchToCamera, "Quest_Begin_Career.dialog_N3");
			});

			dialog_2.Start ();
			MusicManager.Play ("race_1");
		}
		/// <summary>
		/// Disables ambient, fades in a full-screen overlay over 0.5 s, then enters `script_3`.
		/// </summary>
		void SwitchToCamera(){
			race.raceMap.DidableAmbient ();

			shaderPlane = new TexturedRect ().Style ("color:#0000;width:100%;height:100%;z-index:200;").AppendToRoot ().Animate (0.5f, () => {
				race.SetState (RaceState.script_3);	
			});
		}


		/// <summary>
		/// Subscribed to `onSwitchStart`. Index 1 restores normal time and removes the shift
		/// prompt. Index 2 also unsubscribes both gearbox handlers, so later shifts are ignored,
		/// and hands `helpUpdate` to the nitro stage.
		/// </summary>
		void PlayerGearChaneStart(GearBox gbx){
			if (gbx.gearIndex == 1) {
				environment.timeScale = 1;
				if (tapIcon != null) {
					tapIcon.Remove ();
					tapIcon = null;
					// `infoWindow` is removed only inside the `tapIcon` check, which relies on the
					// two being created together.
					infoWindow.RemoveInfo ();
					infoWindow = null;
				}
			} else if (gbx.gearIndex == 2) {
				gbx.onSwitchEnd -= PlayerFirstGearChanged;
				gbx.onSwitchStart -= PlayerGearChaneStart;

				environment.timeScale = 1;
				helpUpdate = StartNitroCheck;

				if (tapIcon != null) {
					tapIcon.Remove ();
					tapIcon = null;
					infoWindow.RemoveInfo ();
					infoWindow = null;
				}
			}
		}
		/// <summary>
		/// f = (200 − player z) / 15: 1 at z 185, 0 at z 200. From z 185 the nitro prompt appears
		/// once. Time is clamped to [0.02, 1], so it slows linearly toward the floor; z 192.5 gives
		/// 0.5.
		/// </summary>
		void StartNitroCheck(float dT){
			float f = (200f - race.playerControllMember.physic.position.z) / 15f;
			if (f <= 1 && nitroInfoInited == false) {
				nitroInfoInited = true;

				this.dragInterface.ShowNitro ();
				race.playerControllMember.physic.engine.onNitroStatusChange += Engine_onNitroStatusChange;

				// Consumables are restored when the nitro prompt first appears.
				race.playerControllMember.physic.engine.RestoreConsumables ();

				InfoWindow window = new InfoWindow ();
				infoWindow = window;

				window.SetText (Localization.GetString ("training.beginning.nitro"), 0.5f);
				window.SetArrow (ArrowSide.bottom, ArrowPosition.begin);
				window.Style ("left:0.146sh;bottom:0.5sh;");

				tapIcon = new Action_Tap ().Style ("bottom:0.407sh;left:0.146sh;").AppendToRoot () as Action_Tap;
			}

			if (f > 1)
				f = 1;
			

			if (f < 0.02f)
				f = 0.02f;
		
			environment.timeScale = f;
		}

		/// <summary>
		/// Nitro on restores time and ends coaching. Nitro off with charge below 0.1 unsubscribes
		/// this handler. Otherwise time drops to 0.02, the prompt is shown again and the retry is
		/// logged.
		/// </summary>
		void Engine_onNitroStatusChange (bool state)
		{
			if (state) {
				environment.timeScale = 1;
				this.helpUpdate = null;

				if (infoWindow != null) {
					tapIcon.Remove ();
					tapIcon = null;
					infoWindow.RemoveInfo ();
					infoWindow = null;
				}
			} else {
				if(race.playerControllMember.physic.engine.nitroNormalCharge < 0.1){
					race.playerControllMember.physic.engine.onNitroStatusChange -= Engine_onNitroStatusChange;
				}else{
					environment.timeScale = 0.02f;

					InfoWindow window = new InfoWindow ();
					infoWindow = window;

					window.SetText (Localization.GetString ("training.beginning.nitro.more"), 0.5f);
					window.SetArrow (ArrowSide.bottom, ArrowPosition.begin);
					window.Style ("left:0.146sh;bottom:0.5sh;");

					tapIcon = new Action_Tap ().Style ("bottom:0.407sh;left:0.146sh;").AppendToRoot () as Action_Tap;

					Metrics.LogEvent ("quests", new MetricEventParam ("training", new MetricEventParam ("begin", new MetricEventParam ("nitro.retry", this.nitroRetrayCount))));
					nitroRetrayCount++;
				}
			}
		}

		/// <summary>
		/// Acts only when no earlier handler marked the state handled, then always passes the
		/// resulting flag to the base class.
		/// </summary>
		public override void RaceStateChanged (RaceState oldState, RaceState newState, bool handled)
		{
			if (handled == false) {
				switch (newState) {
				case RaceState.tireHeatingEnded:
					race.BeginRace ();
					handled = true;
					MusicManager.Play ("race_1");
					MusicManager.correntVolume = 0.2f;
					break;

				case RaceState.classicStartProcess:
					{
						// Hiding the nitro and gearbox UI is deferred until after the current
						// update.
						LanteTra.Application.ExecuteAfterUpdate (()=>{
							dragInterface.HideNitro ();
							dragInterface.HideGeatbox ();
						});
					}
					break;
				case RaceState.startPrepare:
					// Cars are positioned before the start process begins; the launch tutorial is
					// then shown.
					PositionCarsToStart ();
					race.BeginStartProcess ();
					handled = true;
					ShowTutorial_Start ();
					break;
				case RaceState.inProgress:
					{
						GearBox gbx = race.playerControllMember.physic.gearBox;
						gbx.onSwitchEnd += PlayerFirstGearChanged;
						gbx.onSwitchStart += PlayerGearChaneStart;

						// From here until `script_2`, `worldBeforeSinch` overrides the opponent's
						// z before each world sync.
						environment.world.beforeSinc += worldBeforeSinch;
					}
					break;
				case RaceState.script_2:
					MusicManager.Disable (false);
					GameMetaData.milestones.Reach ("TrainRace.RaceEnded");

					environment.world.beforeSinc -= worldBeforeSinch;

					// The return animations replace the race animators. Both are sampled at 1 and
					// paused after rotation unlock, throttle zeroing and prewarm, and both start
					// 0.5 s later when the overlay fades.
					this.enemyAnimation = SerializedAnimator.ParseJSON (Json.Parse (UnityEngine.Resources.Load<TextAsset> ("car_animation/region1/quest/beginCareer.return.enemy").text) as Dictionary<string,object>);
					this.playerAnimation = SerializedAnimator.ParseJSON (Json.Parse (UnityEngine.Resources.Load<TextAsset> ("car_animation/region1/quest/beginCareer.return.player").text) as Dictionary<string,object>);

					race.playerControllMember.car.animator = this.playerAnimation;
					race.opponentMember.car.animator = this.enemyAnimation;


					race.playerControllMember.car.physic.LockRotation (false);
					race.opponentMember.car.physic.LockRotation (false);

					race.playerControllMember.physic.control.throttle = 0;
					race.opponentMember.physic.control.throttle = 0;

					playerAnimation.Sample (1);
					playerAnimation.Pause ();

					enemyAnimation.Sample (1);
					enemyAnimation.Pause ();

					race.playerControllMember.car.physic.Prewarm (150);
					race.opponentMember.car.physic.Prewarm (150);

					playerAnimation.eventProcessing += SerializedAnimator.RemoveAfterComplite;
					enemyAnimation.eventProcessing += SerializedAnimator.RemoveAfterComplite;


					this.environment.cameraController = this.scriptCamera;
						
					new Timer (0.5f,()=>{
						playerAnimation.Play ();
						enemyAnimation.Play ();

						shaderPlane.FadeRemove (0.3f);
					}, "Quest_Begin_Career.script_2");

					// The return animation's "__complite__" event opens the second dialog 1 s
					// later.
					enemyAnimation.eventProcessing += (a, l) => {
						if (l == "__complite__") {
							new Timer (1, ShowSecondDialog, "Quest_Begin_Career.script_2complited");
						}
					};
					break;

				case RaceState.script_3:
					{
						// Fixed camera pose for the security-camera shot. Time runs at 0.01 with
						// map slow motion 0.1.
						scriptCamera.cameraPosition = new Vector3 (10.18f, 5.24f, 406.36f);
						scriptCamera.cameraRotation = Quaternion.Euler (25.8f, 246.5f, 3.4f);
						scriptCamera.fov = 36f;

						shaderPlane.FadeRemove (0.3f);

						race.raceMap.SetSlowmotion (0.1f);

						environment.timeScale = 0.01f;


						cameraEffect = environment.GetCamera ().goCamera.AddComponent<SecureCamera> ();


						CreateSecureCameraGUI ();

						// Both members are placed on their path point at z 399 and 398.7, rotation
						// locked, prewarmed 40, with z velocity 60 and 62.
						for (int i = 0; i < 2; i++) {
							CarPhysic p = race.members [i].physic;

							p.LockRotation (true);
							p.position = race.raceMap.GetPathPoint(i, 0).position;
							if (i == 0)
								p.position.z = 399;
							else
								p.position.z = 398.7f;

							p.Prewarm (40);

							if (i == 0) p.velocity.z = 60;
							else p.velocity.z = 62;

						}

						// The third dialog opens after 6 s and calls `Complite` when closed.
						new Timer (6, () => {
							dialog_3.BindEvents (Complite).Start();	
						}, "Quest_Begin_Career.script_3");
					}
					break;
				}

			}
			base.RaceStateChanged (oldState, newState, handled);
		}

		/// <summary>
		/// Sets the opponent's z to the player's z plus `offsetByProgress`(player z), so the race
		/// gap follows the curve instead of the opponent's own physics.
		/// </summary>
		void worldBeforeSinch(){
			float offset = this.offsetByProgress.Evaluate (this.race.playerControllMember.physic.position.z);

			this.race.opponentMember.physic.position.z = this.race.playerControllMember.physic.position.z + offset;
		}

		/// <summary>
		/// Builds the security-camera overlay in one full-screen container from `quest_1` atlas
		/// sprites. The four frame corners reuse one sprite with `FlopU`/`FlopV`, and the timeline
		/// slider is animated over 12.
		/// </summary>
		void CreateSecureCameraGUI(){
			secureCamGUI = new LanteTra.UI.Rect ().Style ("width:100%;height:100%;").AppendToRoot ();
			Atlas a = Atlas.Get ("quest_1");
			 

			AtlasSprite topLeftCornet = a ["camera_rect"];
			new TexturedRect ().SetSprite (topLeftCornet).Style ("top:0.1513sh;left:0.1657sh;").AppendTo (secureCamGUI);
			new TexturedRect ().SetSprite (topLeftCornet.FlopU ()).Style ("top:0.1513sh;right:0.1657sh;").AppendTo (secureCamGUI);

			new TexturedRect ().SetSprite (topLeftCornet.FlopV ()).Style ("bottom:0.1986sh;right:0.1657sh;").AppendTo (secureCamGUI);
			new TexturedRect ().SetSprite (topLeftCornet.FlopU ()).Style ("bottom:0.1986sh;left:0.1657sh;").AppendTo (secureCamGUI);


			new TexturedRect ().SetSprite (a ["camera_splitter"]).Style ("top:0.1118sh;left:0px;width:100%;").AppendTo (secureCamGUI);
			new TexturedRect ().SetSprite (a ["camera_name"]).Style ("top:0.0302sh;left:0.0460sh;").AppendTo (secureCamGUI);
			new TexturedRect ().SetSprite (a ["camera_data"]).Style ("top:0.0302sh;right:0.046sh;").AppendTo (secureCamGUI);

			new TexturedRect ().SetSprite (a ["camera_control"]).Style ("bottom:0.0246sh;center:0px;").AppendTo (secureCamGUI);

			var t = new TexturedRect ().SetSprite (a ["camera_timeline"]).Style ("bottom:0.1434sh;left:0px;width:100%;pixel-correction:0,0.3,0,0.3#sh;").AppendTo (secureCamGUI);
			new TexturedRect ().SetSprite (a ["camera_timeline_slider"]).Style ("middle:0px;left:0.15sh;").SetOuter (true).Animate(12, new Animations.Left (0.7f)).AppendTo (t);
			new TexturedRect ().SetSprite (a ["camera_time"]).Style ("bottom:0.1144sh;right:0.1710sh;").AppendTo (secureCamGUI);

		}

		/// <summary>
		/// The active coaching closure runs after base, followed by per-state work.
		/// </summary>
		public override void Update (float dT)
		{
			base.Update (dT);
			if (helpUpdate != null)
				helpUpdate (dT);
			
			switch (race.state) {
			case RaceState.script_1:
				{
					// Only x/z position and y rotation are forced; y position and other angles
					// stay from physics. `rotationInv` is recomputed so it matches the new
					// rotation.
					if (cars != null) {
						for (int i = 0; i < cars.Length; i++) {
							CarPhysic p = cars [i].physic;
							var vec = p.position;
							Vector3 correctPos = carsPosition [i];

							vec.x = correctPos.x;
							vec.z = correctPos.z;

							p.position = vec;

							vec = p.rotation.eulerAngles;
							vec.y = carsRotation [i];

							p.rotation = Quaternion.Euler (vec);
							p.rotationInv = Quaternion.Inverse (p.rotation);
						}
					}
				}
				break;
			case RaceState.script_2:
				{
					scriptCamera.cameraPosition = new Vector3(-17.85f, 1.50f, -64.15f);
					// The camera looks at a point 2 units ahead in the player's mass-center local
					// space.
					scriptCamera.cameraRotation = Quaternion.LookRotation (race.playerControllMember.car.massCenterTransform.TransformPoint(new Vector3(0,0,2)) - scriptCamera.cameraPosition);
				}
				break;
			case RaceState.script_3:

				break;
			case RaceState.inProgress:
				{
					if (cameraShot == false && race.playerControllMember.physic.position.z > 401f) {
						cameraShot = true;

						new TexturedRect ()
							.SetSprite (Atlas.Get ("quest_1") ["camera_flash"], SpriteSetMode.textureOnly)
							.Style	("color:#fff0;width:100%;height:100%;z-index:200;").AppendToRoot ()
							.FadeIn (0.15f).FadeRemove (0.25f);
					}

					// Past z 420 a black fade starts once. When it completes, it removes the drag
					// UI, resets both physics, drops bots, enters `script_2` and disables user
					// control.
					if (shaderPlane == null && race.playerControllMember.physic.position.z > 420f) {
						shaderPlane = new TexturedRect().Style ("color:#0000;width:100%;height:100%;z-index:200;").AppendToRoot ().Animate (0.5f, () => {
							RemoveDragInterface ();

							race.playerControllMember.physic.Reset ();
							race.opponentMember.physic.Reset ();
							race.bots = null;


							race.SetState (RaceState.script_2);
							race.enableUserControl = false;


						}, new Animations.Color(Color.black));
					}
				}
				break;
			}
		}

		/// <summary>
		/// Callback of the third dialog: logs completion, removes the race and scene, pops the
		/// environment and reports a successful end to the activity.
		/// </summary>
		void Complite(int code){
			GameMetaData.milestones.Reach ("TrainRace.Complited");
			Metrics.LogEvent("quests", new MetricEventParam("training", new MetricEventParam("begin", "complited")));
			Debug.Log ("0 beginCareir Complite after environment.RemoveRace");

			environment.RemoveRace ();
			environment.RemoveScene (true);

			LanteTra.Environment.PopEnvironment ();

			quest_race.activity.RaceEnded (true);
			Debug.Log ("beginCareir Complite end Successfull");
		}

		/// <summary>
		/// Removes the scenery cars created in `SetEnvironment` and releases the atlas locked in
		/// `LoadResource`.
		/// </summary>
		public override void Remove ()
		{
			base.Remove ();
			for (int i = 0; i < cars.Length; i++) {
				Car c = cars [i];
				c.Remove ();
			}
			LanteTra.UI.Atlas.UnlockTemporary ("quest_1");
		}

		/// <summary>
		/// The heating warning currently shown, so `Show`/`SetText` run only when it changes.
		/// </summary>
		enum HeatingHelpState{
			none,
			over,
			low
		}

	}
}
