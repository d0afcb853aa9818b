/*
 * Runs a two-car drag race through its states: a start camera animation, lining the cars up, a
 * semaphore countdown or a rolling start, the race itself, and an ending sequence that leads to
 * the results screen. RaceStateChanged reacts to each new state by placing cars, building the drag
 * interface and hooking reaction or rollout timing. Update advances the semaphore, forces throttle
 * and checks for finishes on each frame. stateTime is reset at several steps so each phase is
 * timed from its own start. A launch released before green is a false start: the first one
 * restarts the start, the second loses the race.
 */
using System.Collections.Generic;
using System;

using LanteTra;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using LanteTra.DataProcess;
// using LanteTra.Actions.Unity; (no such namespace in this version)
using LanteTra.UI.Animations;

using UE = UnityEngine;
using DB.Race.Bots;
using DB.Activty.Events;
using System.Linq.Expressions;
using DB.Cars.Animator;
using DB.Race.Drag;
using DB.GUI.Tutorial;
using DB.GUI.Cameras;
using Color = UnityEngine.Color;
using DB.GUI.Race;

namespace DB.Race.Scripts.Drag
{
	using DB.Activty;
	using DB.Cars;
	using DB.Cars.Animator;
	using DB.Environments;
	using RaceState = DB.Race.RaceState;
	using DB.Events;
	using DB.GUI.Cameras;
	// using DB.GUI.Cameras.Race.Cocpit; (no such namespace in this version)
	using DB.GUI.Race;
	using DB.GUI.Race.RaceEnded;
	using DB.Physic;
	using DB.Physic.Car;
	using DB.Physic.Car.GearBoxLogic;
	using DB.Physic.Car.Modificators;
	using DB.Race.Bots.Drag;
    using LanteTra;
    using LanteTra.Tools.Unity;
    using LanteTra.UI;
    using UnityEngine;

    public class Drag_Base : Script
	{
		/// <summary>
		/// Tracks false starts across restarts: none, one already committed, or a second one that
		/// lost the race; ResetFalstart returns it to none.
		/// </summary>
		private enum FolstartState
		{
			none, oneFS, falstartLose
		}
		
		/// <summary>
		/// Speed along z that both cars hold during the rolling start. They are moved back by this
		/// speed times rollonStartingTime, so they reach their recorded start positions exactly
		/// when the light turns green.
		/// </summary>
		private const float rollonStartVelocity = 5.5555f;

		protected RaceProcess_Drag dragInterface;
		protected DB.Race.Drag.Drag_Base drag_race;
		protected Swoosh swoosh;
		
		protected Handled cameraController;
		public readonly float raceDistance;
		
		/// <summary>
		/// Start z of each of the first two members, recorded when the rolling start begins;
		/// RollonStartProcess pulls the cars toward these values and RolloutCheck measures rollout
		/// from them.
		/// </summary>
		private float[] rollonStartPosition;
		/// <summary>
		/// Random rolling start duration between 2.5 and 2.9, chosen when the rolling start begins.
		/// </summary>
		private float rollonStartingTime;
		
		/// <summary>
		/// Throttle forced on the player each in-progress frame: 1 for classic and expert races,
		/// and 0 for rollon until EndRollonLaunch sets it.
		/// </summary>
		private float playerThrottle;

		protected CameraAnimation currentCameraAnimation;

		protected InfoWindow launchHelpWindow;
		protected Action_Tap launchHelpTap;

		private FolstartState falstartState;
		protected bool overrideSemophoreByScript;
		/// <summary>
		/// raceDistance is copied from the race once here and serves as the finish line in every
		/// progress and ending calculation.
		/// </summary>
		public Drag_Base(DB.Race.Drag.Drag_Base race) : base(race)
		{
			drag_race = race;
			raceDistance = race.raceDistance;
		}
		
		/// <summary>
		/// Builds the drag interface on first use; otherwise it resets the existing controllers, so
		/// a restart after a false start reuses the same interface. Both paths switch to the
		/// starting view after 0.6 seconds.
		/// </summary>
		protected void CreateDragInterface ()
		{
			if (dragInterface == null)
			{
				dragInterface = new RaceProcess_Drag (drag_race);

				new Timer(0.6f, () =>
				{
					dragInterface.SwitchToStarting();
				}, "Drag_Base.CreateDragInterface_N1", false, null);
				return;
			}
			
			dragInterface.ResetControllers();
			new Timer(0.6f, () =>
			{
				dragInterface.SwitchToStarting();
			}, "Drag_Base.CreateDragInterface_N2", false, null);
		}

		public override void EnteryPoint ()
		{
			base.EnteryPoint ();
			
			StartEffectSystem();
		}

		/// <summary>
		/// Classic and expert races begin with tire heating, whose end state starts the race in
		/// RaceStateChanged; rolling starts skip heating and begin at once.
		/// </summary>
		protected void DefaultHeatingStart()
		{
			switch (drag_race.mode)
			{
				case DragRaceMode.classic:
				case DragRaceMode.expert:
					drag_race.StartHeating(0);
					break;
				case DragRaceMode.rollon:
					drag_race.BeginRace();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Replaces any bots with a single Drag_Bot for the opponent, so the opponent must already
		/// exist, as the subclasses ensure by creating it first.
		/// </summary>
		protected void CreateOpponentBot ()
		{
			race.bots = new Bot[]
			{
				new Drag_Bot (opponent, drag_race),
            };
		}

		public void StartEffectSystem ()
		{
			foreach (RaceMember member in race.members)
			{
				if (member != null)
					member.car.effectSystem.Start (environment);
			}
		}
		
		/// <summary>
		/// Does nothing when no interface exists; clearing the field lets CreateDragInterface build
		/// a fresh one next time.
		/// </summary>
		protected void RemoveDragInterface ()
		{
			if (dragInterface == null)
				return;
			
			dragInterface.Remove();
			dragInterface = null;
		}

		protected void SwitchInterfaceToRace ()
		{
			dragInterface.SwitchToRace();
		}

		protected void SwitchInterfaceToFalstart ()
		{
			dragInterface.SwitchToFalseStart();
		}

		/// <summary>
		/// Plays the map's start animation. Each member gets the animator at the same index in
		/// animationSet.cars, so that set needs at least as many cars as there are members. A tap
		/// anywhere skips the animation. When the camera animation reports __complite__, the tap
		/// handler and car animators are removed and BeginStartProcess runs.
		/// </summary>
		protected void StartPreparing ()
		{
			environment.gui.rootNode.OnTap(SkipStartAnimation);
			
			AnimationSet animationSet = race.raceMap.GetStartAnimation();
			
			for (int i = 0; i < race.members.Length; ++i)
			{
				DB.Cars.Animator.Animator animator = animationSet.cars[i];
				
				RaceMember member = race.members[i];
				
				if (member == null)
					continue;
				
				CarPhysic physic = member.physic;
				
				physic.control.throttle = 0.0f;
				physic.Reset();
				physic.Prewarm(150);
				member.car.animator = animator;
				
				PathPoint point = race.raceMap.GetPathPoint(i, 0.0f);
				
				// For relative tracks the animation is shifted to the member's lane x and back by
				// the base z of suspension point 2, the same offset PositionCarsToStart uses.
				if (animationSet.relativeTrack)
					animator.animationOffset = new Vector3(point.position.x, 0.0f, -physic.suspensionPhysic[2].basePoint.z);
				
				animator.Play();
			}

			// The same Handled controller is kept and reused for the ending animation; any earlier
			// camera animation is removed first so that two animations never drive it at once.
			if (cameraController == null)
				cameraController = new Handled("drag.startAnimation");
			
			if (currentCameraAnimation != null)
				currentCameraAnimation.Remove();

			race.environment.cameraController = cameraController;
			currentCameraAnimation = animationSet.camera
				.Prepare(environment, race.world)
				.SetCameraController(cameraController)
				.Play()
			;
			currentCameraAnimation.eventProcessing += (e =>
			{
				switch (e)
				{
					case "__complite__":
					{
						environment.gui.rootNode.OnTap_Remove(SkipStartAnimation);
						
						for (int i = 0; i < race.members.Length; ++i)
						{
							RaceMember member = race.members[i];
							
							if (member == null)
								continue;
							
							member.car.animator = null;
						}
						
						BeginStartProcess();
						break;
					}
				}
			});
			
			currentCameraAnimation.eventProcessing += CameraAnimation.DefaultCameraEvents;
		}
		
		/// <summary>
		/// Forces the current camera animation to complete, which ends the intro early.
		/// </summary>
		private void SkipStartAnimation(Element s, LanteTra.UI.Event evnt)
		{
			currentCameraAnimation.Complite();
		}
		
		/// <summary>
		/// Resets stateTime so the start countdown begins from zero; RestartAfterFS also calls this
		/// after a false start.
		/// </summary>
		public virtual void BeginStartProcess ()
		{
			stateTime = 0.0f;
			race.BeginStartProcess ();
		}
		
		/// <summary>
		/// Places each member on its lane at z equal to minus the base z of suspension point 2, at
		/// rest, with the gearbox reset, rotation locked and steering disabled for the whole race.
		/// </summary>
		protected void PositionCarsToStart()
		{
			race.enableSteering = false;
			for (int i = 0; i < race.members.Length; ++i)
			{

				RaceMember member = race.members[i];
				
				if (member == null)
					continue;
				
				PathPoint point = race.raceMap.GetPathPoint(i, 0.0f);
				
				CarPhysic physic = member.physic;
				physic.position = new Vector3 (point.position.x, 0.5f, -physic.suspensionPhysic[2].basePoint.z);
				physic.velocity = Vector3.zero;
				physic.angularVelocity = Vector3.zero;
				physic.control.throttle = 0.0f;
				physic.gearBox.Reset();
				physic.LockRotation(true);
				physic.LockWheelsRotation(false);
				physic.Prewarm(30);
			}
		}
		
		/// <summary>
		/// Records the reaction time only on the first completed gear switch, while reaction is
		/// still negative. The random fraction of one time step plus updateCycleOffset spreads the
		/// value within the step, so two cars that shift in the same step get different times.
		/// </summary>
		private void ClassicReactionCheck (GearBox gbx, RaceMember member)
		{
			ProgressState progress = member.progress;

			if (progress.reaction < 0.0f)
				progress.reaction = stateTime + race.world.updateCycleOffset + UnityEngine.Random.value * race.world.timeStep;
		}
		
		/// <summary>
		/// Same as the classic check, but the first reaction of the member at index 0 also makes
		/// the race check the expert start.
		/// </summary>
		private void ExpertReactionCheck (GearBox gbx, RaceMember member)
		{
			ProgressState progress = member.progress;
			
			if (progress.reaction < 0.0f)
			{
				progress.reaction = stateTime + race.world.updateCycleOffset + UnityEngine.Random.value * race.world.timeStep;
				
				if (member.index == 0)
					drag_race.CheckExpertStarting();
			}
		}
		
		/// <summary>
		/// Hooked to engine throttle events. Only while the race is in progress, and only once per
		/// member while rollout is still negative, it records the reaction time and the distance
		/// covered since the recorded rolling start position.
		/// </summary>
		private void RolloutCheck (bool gbx, RaceMember member)
		{
			if (drag_race.state != RaceState.inProgress)
				return;
			
			ProgressState progress = member.progress;
			
			if (progress.rollout < 0.0f)
			{
				progress.reaction = stateTime + race.world.updateCycleOffset + UnityEngine.Random.value * race.world.timeStep;
				progress.rollout = member.physic.position.z - rollonStartPosition[member.index];
				
				if (member.index == 0)
					drag_race.CheckRolloutStarting();
			}
		}
		
		/// <summary>
		/// Checks only the first two members. Finish example: raceDistance 400 and a car at z 400.5
		/// moving at 50 give dz -0.5 and dt -0.01, so raceTime is stateTime minus 0.01, the moment
		/// the car crossed the line.
		/// </summary>
		protected void CheckDragProgress ()
		{
			for (int i = 0; i < 2; ++i)
			{
				RaceMember member = race.members[i];
				
				if (member == null)
					continue;
				
				CarPhysic physic = member.physic;
				ProgressState progress = member.progress;
				
				// The first frame in which speed along z exceeds 27.7777 sets to100 to stateTime
				// plus up to 0.0075 of jitter either way.
				if (physic.velocity.z > 27.7777f && progress.to100 < 0.0f)
					progress.to100 = stateTime + UnityEngine.Random.Range(-0.0075f, 0.0075f);
				
				Vector3 position = physic.position;
				
				if (position.z > raceDistance && !member.progress.raceEnded)
				{
					member.progress.raceEnded = true;
					
					float dz = raceDistance - position.z;
					float dt = dz / member.physic.velocity.z;
					
					member.progress.raceTime = stateTime + dt;
					member.progress.speed = physic.velocity.z;
				}
			}
		}

		/// <summary>
		/// Subclasses call this on every in-progress frame, and it acts only once the player has
		/// finished. If the opponent has not finished, its time is extrapolated from the remaining
		/// distance and current speed: 10 left at 40 gives stateTime plus 0.25. playerEndAction
		/// runs after that.
		/// </summary>
		protected void StandartDragWinCheck (Action playerEndAction)
		{
			if (race.playerControllMember.progress.raceEnded)
			{
				RaceMember opponent = race.opponentMember;
				if (opponent != null)
				{
					if (!opponent.progress.raceEnded)
					{
						float dz = raceDistance - opponent.physic.position.z;
						float dt = dz / opponent.physic.velocity.z;

						opponent.progress.raceTime = stateTime + dt;
					}
				}

				playerEndAction();
			}
		}

		/// <summary>
		/// The player wins only with a strictly lower raceTime, so a tie counts as a loss; with no
		/// opponent the player always wins. The race then ends with that result and music is
		/// disabled.
		/// </summary>
		protected void StandartDragWinAction ()
		{
			RaceMember player_1 = race.playerControllMember;
			RaceMember player_2 = race.opponentMember;
			if (player_2 != null)
			{
				if (player_1.progress.raceTime < player_2.progress.raceTime)
				{
					SoundManager.PlayIntarface("race.race_win");
					player_1.progress.winner = true;
				}
				else
				{
					SoundManager.PlayIntarface("race.race_lose");
					player_1.progress.winner = false;
				}
			}
			else
			{
				SoundManager.PlayIntarface("race.race_win");
				player_1.progress.winner = true;
			}

			race.EndRace(player_1.progress.winner);
			
			MusicManager.Disable(true);
		}

		/// <summary>
		/// After a false-start loss the ending animation is skipped and results appear at once.
		/// Otherwise the player's car plays the raceEnding animator offset to the finish point, and
		/// the camera animation is placed at the same point. Results are created when the camera
		/// animation reports __complite__.
		/// </summary>
		protected void DefaultRaceEnd ()
		{
			RemoveDragInterface();

			if (drag_race.mode == DragRaceMode.expert)
				race.playerControllMember.car.SwitchToBody();

			if (falstartState != FolstartState.falstartLose)
			{
				// The animator is loaded and parsed from resources on every race end.
				SerializedAnimator endingAnimator = SerializedAnimator
					.ParseJSON (Json.Parse (Resources.Load<TextAsset> ("car_animation/raceEnding/v1").text) as Dictionary<string, object>);

				RaceMember member = race.playerControllMember;
				
				CarPhysic physic = member.physic;
				physic.control.throttle = 0.0f;
				physic.Reset();
				physic.Prewarm(150);
				member.car.animator = endingAnimator;
				
				PathPoint point = race.raceMap.GetPathPoint(0, raceDistance);
				
				endingAnimator.animationOffset = new Vector3(point.position.x, 0.0f, -physic.suspensionPhysic[2].basePoint.z + raceDistance);
				
				endingAnimator.Play();

				if (cameraController == null)
					cameraController = new Handled("drag.raceEnding");
				
				if (currentCameraAnimation != null)
					currentCameraAnimation.Remove();

				race.environment.cameraController = cameraController;
				currentCameraAnimation = CameraAnimation
					.ParseJSON (Json.Parse (Resources.Load<TextAsset> ("camera_animation/raceEnding/v1").text) as Dictionary<string, object>)
					.Prepare(environment, race.world)
					.SetCameraController(cameraController)
					.Play()
				;

				currentCameraAnimation.targetPosition.relativeOffset = new Vector3(point.position.x, 0.0f, point.position.z);
				currentCameraAnimation.cameraPosition.relativeOffset = new Vector3(point.position.x, 0.0f, point.position.z);
				
				currentCameraAnimation.eventProcessing += (e =>
				{
					switch (e)
					{
						case "__complite__":
						{
							CreateComplitedGUI();
							break;
						}
					}
				});
			}
			else
			{
				race.environment.cameraController = cameraController;
				CreateComplitedGUI();
			}
		}

		/// <summary>
		/// Creates the results screen first, then removes the scene and the race.
		/// </summary>
		public void CreateComplitedGUI ()
		{
			new RaceResults(race);
			environment.RemoveScene(true);
			environment.RemoveRace();
		}

		/// <summary>
		/// If an earlier handler already handled the change, only the base runs. Otherwise each
		/// case sets handled where it takes over, and the flag is passed to the base at the end.
		/// </summary>
		public override void RaceStateChanged (RaceState oldState, RaceState newState, bool handled)
		{
			RaceMember[] members = race.members;
			
			if (handled)
			{
				base.RaceStateChanged (oldState, newState, handled);
				return;
			}
			
			switch (newState)
			{
				case RaceState.tireHeatingEnded:
				{
					race.BeginRace();
					handled = true;
					break;
				}
				case RaceState.startPrepare:
				{
					StartPreparing();
					handled = true;
					break;
				}
				case RaceState.rollonStartProcess:
				{
					PositionCarsToStart();
					CreateDragInterface();
					CreateSwoosh();
					StateTransitionFade();
					race.environment.cameraController = new CarFallow(drag_race, race.playerControllMember.physic);
					handled = true;
					
					race.enableUserControl = true;
					
					// The world runs at 0.03 speed until the player launches. BeginRollonLaunch
					// ramps it back to 1, and the rollon help checks for a value below 0.04 to
					// tell that no launch has happened yet.
					race.environment.timeScale = 0.03f;
					
					LaunchHelpInit();
					
					rollonStartingTime = UE.Random.Range(2.5f, 2.9f);
					rollonStartPosition = new float[2];
					
					// Each car gets the rolling speed and is moved back by speed times duration,
					// for example 5.5555 × 2.6 ≈ 14.44 behind its recorded start. Members other
					// than index 0 get a random start time from 0.03 to 0.19, passed by reference
					// through StartTimingProcessing before the modificator is built.
					for (int i = 0; i < 2; ++i)
					{
						RaceMember member = members[i];
						
						if (member == null)
							continue;
						
						rollonStartPosition[i] = member.physic.position.z;
						member.physic.velocity.z = rollonStartVelocity;
						member.physic.position.z -= rollonStartVelocity * rollonStartingTime;
						
						member.physic.gearBox.ChangeUp(true);
						
						if (i != 0)
						{
							float time = UE.Random.Range(0.03f, 0.19f);
							member.StartTimingProcessing(ref time);
							member.physic.AddModificator(new RollonStartTime(time));
						}
					}
					
					break;
				}
				case RaceState.classicStartProcess:
				{
					PositionCarsToStart();
					CreateDragInterface();
					
					// Expert races use a cockpit camera and cockpit car view; other modes use a
					// following camera and the car body.
					if (drag_race.mode == DragRaceMode.expert)
					{
						race.environment.cameraController = new CarCockpit(drag_race, race.playerControllMember.physic);
						race.playerControllMember.car.SwitchToCockpit();
					}
					else
					{
						race.environment.cameraController = new CarFallow(drag_race, race.playerControllMember.physic);
						race.playerControllMember.car.SwitchToBody();
					}
					
					CreateSwoosh();
					StateTransitionFade();
					handled = true;
					race.enableUserControl = true;
					break;
				}
				case RaceState.inProgress:
				{
					switch (drag_race.mode)
					{
						// Every member gets a random start time from 0.10 to 0.25, which
						// StartTimingProcessing may change by reference. Each member records its
						// reaction when its first gear switch ends.
						case DragRaceMode.classic:
						{
							SwitchInterfaceToRace ();
							playerThrottle = 1.0f;
							for (int i = 0, l = members.Length; i < l; ++i)
							{
								RaceMember member = members[i];
								
								if (member != null)
								{
									float time = UnityEngine.Random.Range(0.10f, 0.25f);
									member.StartTimingProcessing(ref time);
									
									member.physic.AddModificator(new DragStartTime(time));
									
									member.physic.gearBox.onSwitchEnd += (gbx => ClassicReactionCheck(gbx, member));
								}
							}
							
							break;
						}
						case DragRaceMode.expert:
						{
							// Only the member at index 0 gets no DragStartTime modificator; all
							// members record their reaction on a gear switch.
							playerThrottle = 1.0f;
							for (int i = 0, l = members.Length; i < l; ++i)
							{
								RaceMember member = members[i];
								
								if (member != null)
								{
									if (i == 0)
									{
										member.physic.gearBox.onSwitchEnd += (gbx => ExpertReactionCheck(gbx, member));
										
									}
									else
									{
										float time = UE.Random.Range(0.10f, 0.25f);
										member.StartTimingProcessing(ref time);
										
										member.physic.AddModificator(new DragStartTime(time));
										member.physic.gearBox.onSwitchEnd += (gbx => ExpertReactionCheck(gbx, member));
									}
								}
							}
							
							break;
						}
						case DragRaceMode.rollon:
						{
							// Rolling start leaves the player's throttle at 0 until
							// EndRollonLaunch, and rollout is recorded from engine throttle
							// events.
							playerThrottle = 0.0f;
							
							for (int i = 0, l = members.Length; i < l; ++i)
							{
								RaceMember member = members[i];
								
								if (member != null)
								{
									member.physic.engine.onThrottling += (opened => RolloutCheck(opened, member));
								}
							}
							
							break;
						}
						default:
						{
							break;
						}
					}

					break;
				}
				case RaceState.ended:
				{
					// Reports the result, notifies the activity and each car's clone parent, then
					// runs the ending sequence.
					Manager.Race_Ended(race, player.progress);

					activity.RaceEnded(player.progress.winner);
					
					for (int i = 0; i < members.Length; ++i)
					{
						RaceMember member = members[i];
						
						if (member != null)
						{
							if (member.car.cloneParent != null)
								member.car.cloneParent.OnActovityEnded(activity, member.progress);
						}
					}
					
					DefaultRaceEnd();
					break;
				}
				default:
				{
					break;
				}
			}
			
			base.RaceStateChanged (oldState, newState, handled);
		}

		/// <summary>
		/// Shows the launch help after a delay, but only if the race is still waiting for a launch:
		/// 3 seconds in expert while the semaphore waits, and 2.5 in rollon while time is still
		/// slowed.
		/// </summary>
		protected virtual void LaunchHelpInit ()
		{
			switch (drag_race.mode)
			{
				case DragRaceMode.expert:
					new Timer (3.0f, () =>
					{
						if (race.state == RaceState.classicStartProcess && race.semophoreState == SemophoreState.waitLaunch)
						{
							ShowLaunchHelp();
						}
					}, "Drag_Base.ExpertLaunchHelpInit", false, null);
					break;
				case DragRaceMode.rollon:
					new Timer(2.5f, () =>
					{
						if (race.state == RaceState.rollonStartProcess && race.environment.timeScale < 0.04f)
						{
							ShowLaunchHelp();
						}
					}, "Drag_Base.ExpertLaunchHelpInit", false, null);
					break;
				default:
					break;
			}
		}
		
		/// <summary>
		/// Removes any existing help window and tap marker before creating new ones, so repeated
		/// calls do not stack them.
		/// </summary>
		protected void ShowLaunchHelp ()
		{
			if (launchHelpWindow != null)
				launchHelpWindow.Remove();
			
			if (launchHelpTap != null)
				launchHelpTap.Remove();
			
			launchHelpWindow = new InfoWindow();
			launchHelpWindow.SetText(Localization.GetString("training.firstExpert.holdLaunch"), 0.9f);
			launchHelpWindow.SetArrow(ArrowSide.left, ArrowPosition.middle)
				.StartArrawAnimation();
			launchHelpWindow.Style("left:0.50sh;bottom:0.29sh;");

			launchHelpTap = new Action_Tap();
			launchHelpTap.Style("left:0.17sh;bottom:0.43sh;").AppendToRoot();
		}

		/// <summary>
		/// Accepted only while the semaphore waits for launch. It clears the help and starts the
		/// lights at ready_1, resetting stateTime so the 0.6 second steps count from here. It also
		/// adds launch control to the player's physics; otherwise it returns false. The tap marker
		/// is removed together with the window, so the two are expected to exist together.
		/// </summary>
		public bool BeginExpertLaunch()
		{
			if (race.semophoreState == SemophoreState.waitLaunch)
			{
				if (launchHelpWindow != null)
				{
					launchHelpWindow.Remove();
					launchHelpWindow = null;
					launchHelpTap.Remove();
					launchHelpTap = null;
				}

				race.semophoreState = SemophoreState.ready_1;
				
				stateTime = 0.0f;
				
				race.playerControllMember.physic.AddModificator(new LaunchControll());
				
				return true;
			}
			return false;
		}

		public void ResetFalstart ()
		{
			falstartState = FolstartState.none;
		}

		/// <summary>
		/// Releasing the launch before the race is in progress is a false start. A first one fades
		/// the screen to black over 1.15 seconds after a 1.5 second wait, then restarts the start
		/// 1.25 seconds later. With one false start already recorded, the race ends as a loss after
		/// 2.1 seconds. falstartState becomes oneFS only after this choice is made.
		/// </summary>
		public void EndExpertLaunch()
		{
			race.playerControllMember.physic.gearBox.ChangeUp(true);

			switch (race.state)
			{
				case RaceState.classicStartProcess:
				{
					SwitchInterfaceToFalstart();
					race.semophoreState = SemophoreState.folstart;
					race.SetState(RaceState.folstart);
					stateTime = 0.0f;
					
					ActionSequence sequence = new ActionSequence(3, true);
					Element r = null;

					if (falstartState == FolstartState.oneFS)
						sequence.Add(2.1f, () =>
						{
							race.playerControllMember.progress.winner = false;
							falstartState = FolstartState.falstartLose;
							
							race.EndRace(false);
						});
					else
						sequence.Add(1.5f, () =>
						{
							// The rect starts transparent and animates to opaque black; r is set
							// here so the next step can fade it away after the restart.
							r = new TexturedRect()
								.Style("width:100%;height:100%;color:#0000;z-index:50;")
								.Animate(1.15f, new LanteTra.UI.Animations.Color(new Color(0, 0, 0, 1.0f)))
								.AppendToRoot()
							;
						})
							.Add(1.25f, () =>
							{
								RestartAfterFS();
								r.FadeRemove(0.2f);
							});

					falstartState = FolstartState.oneFS;
					break;
				}
				case RaceState.inProgress:
				{
					SwitchInterfaceToRace();
					race.playerControllMember.physic.gearBox.ChangeUp(true);
					break;
				}
			}
		}

		/// <summary>
		/// Clears member state and restarts the start process from zero.
		/// </summary>
		private void RestartAfterFS ()
		{
			race.ResetmembersState();
			BeginStartProcess();
		}

		/// <summary>
		/// Always accepted: it slows time to 0.05 and ramps it linearly back to 1 over 0.3.
		/// </summary>
		public bool BeginRollonLaunch ()
		{
			if (launchHelpWindow != null)
			{
				launchHelpWindow.Remove();
				launchHelpWindow = null;
				launchHelpTap.Remove();
				launchHelpTap = null;
			}

			race.environment.timeScale = 0.05f;
			
			new ProgressRoutine(p =>
			{
				race.environment.timeScale = Mathf.Lerp(0.05f, 1.0f, p);
			}
			,0.3f)
				.Start();
			
			return true;
		}

		/// <summary>
		/// Releasing the rolling launch while the cars are still rolling to the line is a false
		/// start, with the same rule as EndExpertLaunch: one restart, then a loss. In progress, it
		/// only shows the race interface.
		/// </summary>
		public void EndRollonLaunch ()
		{
			SwitchInterfaceToRace();
			playerThrottle = 1.0f;
			
			switch (race.state)
			{
				case RaceState.rollonStartProcess:
					{
						SwitchInterfaceToFalstart();
						race.SetState(RaceState.folstart);
						race.semophoreState = SemophoreState.folstart;
						stateTime = 0.0f;
					
						ActionSequence sequence = new ActionSequence(3, true);
						Element r = null;

						if (falstartState == FolstartState.oneFS)
							sequence.Add(2.1f, () =>
							{
								race.playerControllMember.progress.winner = false;
								falstartState = FolstartState.falstartLose;
							
								race.EndRace(false);
							});
						else
							sequence.Add(1.5f, () =>
							{
								r = new TexturedRect()
									.Style("width:100%;height:100%;color:#0000;z-index:50;")
									.Animate(1.15f, new LanteTra.UI.Animations.Color(new Color(0, 0, 0, 1.0f)))
									.AppendToRoot()
									;
							})
								.Add(1.25f, () =>
								{
									RestartAfterFS();
									r.FadeRemove(0.2f);
								});

						falstartState = FolstartState.oneFS;
						break;
					}
				case RaceState.inProgress:
					{
						SwitchInterfaceToRace ();
						break;
					}
			}
		}

		/// <summary>
		/// The swoosh is created once and reused across restarts. Update calls it on every
		/// in-progress frame, so a start process must have created it first.
		/// </summary>
		private void CreateSwoosh()
		{
			if (swoosh == null)
				swoosh = new Swoosh(race.playerControllMember.physic);
		}
		
		/// <summary>
		/// Covers the screen in black and fades it to transparent over 1 second, then removes it. r
		/// is declared before assignment so that the completion callback can reference it.
		/// </summary>
		private void StateTransitionFade ()
		{
			Element r = null;
			r = new TexturedRect()
				.Style("width:100%;height:100%;color:#000;z-index:50;")
				.Animate(1.0f, () => r.Remove(), new LanteTra.UI.Animations.Color(new Color(0, 0, 0, 0.0f)))
				.AppendToRoot()
			;
		}

		/// <summary>
		/// During a false start the player gets 0.75 throttle for the first second, then none.
		/// </summary>
		public override void Update (float dT)
		{
			base.Update (dT);
			
			switch (race.state)
			{
				case RaceState.folstart:
				{
					race.playerControllMember.physic.control.throttle = stateTime < 1.0f ? 0.75f : 0.0f;
					break;
				}
				case RaceState.rollonStartProcess:
				{
					RollonStartProcess();
					break;
				}
				case RaceState.classicStartProcess:
				{
					ClassinStartProcess();
					break;
				}
				case RaceState.inProgress:
				{
					// Throttle is overwritten on every frame, so while in progress the player's
					// throttle comes only from playerThrottle.
					race.playerControllMember.physic.control.throttle = playerThrottle;
					swoosh.Update();
					CheckDragProgress();
					break;
				}
				default:
				{
					break;
				}
			}
		}

		/// <summary>
		/// target runs from 1 down to 0 over rollonStartingTime and sets each car's z directly, so
		/// the cars move at exactly the rolling speed. Example: duration 2.5 and stateTime 1.0 give
		/// target 0.6, which places the cars 5.5555 × 0.6 × 2.5 ≈ 8.33 short of their start. The
		/// lights step at target 0.9, 0.6 and 0.3, and at 0 the race goes in progress.
		/// </summary>
		private void RollonStartProcess ()
		{
			float target = 1.0f - stateTime / rollonStartingTime;
			
			if (target <= 0.0f)
			{
				target = 0.0f;
				race.semophoreState = SemophoreState.go;
				race.SetState(RaceState.inProgress);
			}
			
			for (int i = 0; i < 2; ++i)
			{
				RaceMember member = race.members[i];
				
				if (member != null)
				{
					member.physic.velocity.z = rollonStartVelocity;
					member.physic.position.z = rollonStartPosition[i] - rollonStartVelocity * target * rollonStartingTime;
					// Positions are written directly rather than simulated, so the model is
					// synchronised with the physics after each write.
					member.physic.SinchronizeModel();
				}
			}
			
			switch (race.semophoreState)
			{
				case SemophoreState.stady:
				{
					if (target <= 0.9f)
						race.semophoreState = SemophoreState.ready_1;
					break;
				}
				case SemophoreState.ready_1:
				{
					if (target <= 0.6f)
						race.semophoreState = SemophoreState.ready_2;
					break;
				}
				case SemophoreState.ready_2:
				{
					if (target <= 0.3f)
						race.semophoreState = SemophoreState.ready_3;
					break;
				}
				default:
				{
					break;
				}
			}
		}
		
		/// <summary>
		/// Times the classic semaphore with stateTime, which is reset at each step: 2 seconds of
		/// stady, then 0.6 each for ready_1, ready_2 and ready_3 before go, 3.8 in all for classic.
		/// Expert stops at waitLaunch until BeginExpertLaunch is called. The whole method is
		/// skipped when a script drives the semaphore.
		/// </summary>
		private void ClassinStartProcess ()
		{
			if (overrideSemophoreByScript)
				return;
			
			switch (race.semophoreState)
			{
				// Nothing advances here; BeginExpertLaunch moves the semaphore on to ready_1.
				case SemophoreState.waitLaunch:
				{
					break;
				}
				case SemophoreState.stady:
				{
					if (stateTime > 2.0f)
					{
						stateTime = 0.0f;
						if (drag_race.mode == DragRaceMode.expert)
						{
							race.semophoreState = SemophoreState.waitLaunch;
							LaunchHelpInit ();
						}
						else
						{
							race.semophoreState = SemophoreState.ready_1;
						}
					}
					
					break;
				}
				case SemophoreState.ready_1:
				{
					if (stateTime > 0.6f)
					{
						stateTime = 0.0f;
						race.semophoreState = SemophoreState.ready_2;
					}
					
					break;
				}
				case SemophoreState.ready_2:
				{
					if (stateTime > 0.6f)
					{
						stateTime = 0.0f;
						race.semophoreState = SemophoreState.ready_3;
					}
					
					break;
				}
				case SemophoreState.ready_3:
				{
					if (stateTime > 0.6f)
					{
						stateTime = 0.0f;
						race.semophoreState = SemophoreState.go;
						race.SetState(RaceState.inProgress);
					}
					
					break;
				}
				default:
				{
					break;
				}
			}
		}
	}
}
