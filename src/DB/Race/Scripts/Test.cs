/*
 * Plays a scripted drag race from curve data. race_onStateChanged builds per-member CarAnimation
 * curves and sets the camera, locks and sounds for each state, and Update advances a shared
 * progress clock and applies those curves to the car physics. During startPrepare both cars follow
 * their curves; during inProgress the code records reaction, 0 to 100 and finish times and picks
 * the winner; during ended member 0 follows a finishing slide. progress and animation are shared
 * between the two methods, so an animation must be built before Update reaches its state.
 */
using UnityEngine;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using DB.Cars;
// using CielaSpike; (no such namespace in this version)
using DB.Physic.Car;
using DB.Physic;
using DB.GUI.Cameras;

namespace DB.Race.Scripts
{
	public class Test : Script
	{
		private Swoosh swoosh;
		private CarAnimation[] animation;
		float progress;
		public Test(Race race)
			: base(race)
		{ }


		/// <summary>
		/// Last world position of wheel 2, used to measure how far that wheel moved in a frame.
		/// </summary>
		Vector3 laspPos;



		void race_onStateChanged(RaceState pastState, RaceState newState)
		{
			// Leaving startPrepare snaps the curves to time 10; the second call sees no change in
			// z, so the computed wheel spin drops to zero.
			if (pastState == RaceState.startPrepare)
			{
				this.progress = 10;
				UpdateAnimations();
				UpdateAnimations();
			}


			switch (newState)
			{
				case RaceState.startPrepare:
					this.animation = new CarAnimation[2];
					var ca = new CarAnimation();
					{
						ca.positionZ = Common.CurveDeserealize("-0.01282029:-15.5841:-0.04048613:-0.04048613;1.34513:-3.514028:7.068344:7.068344;1.997573:-1.6:0.1822093:0.1822093");
						ca.torqueX = Common.CurveDeserealize("1.401585:0:0:0;1.501585:79.73655:0:0;2.046422:79.73655:0:0;2.146422:0:0:0");
						ca.torqueZ = Common.CurveDeserealize("11.28412:0.1145656:0:0;11.3949:29.29678:-0.9340568:-0.9340568;11.47313:29.48115:0:0;11.58153:-0.1093769:0:0");
						ca.throttle = Common.CurveDeserealize("0:0.5427633:0:0;1.497764:0.5439417:0:0;1.774777:0.002090517:0:0;6.877131:0:0:0;7.255666:0.8636219:0:0;7.766253:0.0007654216:0:0;8.280493:0.8699965:0:0;8.622593:0.01087496:0:0");
						this.animation[0] = ca;
					}
					ca = new CarAnimation();
					{
						ca.positionZ = Common.CurveDeserealize("4.394332:-14.88259:29.67146:29.67146;4.774747:-6.548074:7.390199:7.390199;5.984682:-1.500:0.3704691:0.3704691");
						ca.torqueX = Common.CurveDeserealize("5.737009:0:0:0;5.908674:28.61601:0:0;6.104238:0:-7.634794:-7.634794");
						ca.torqueZ = Common.CurveDeserealize("7.776582:0.1145656:0:0;7.860054:28.61601:-68.93883:-68.93883;7.974656:0.2291313:-7.634794:-7.634794;8.173357:1.09323:31.98967:31.98967;8.267863:29.22579:0:0;8.374924:-0.1093769:0:0");
						ca.throttle = Common.CurveDeserealize("1.999094:0.03051853:0:0;3.030285:0.8162724:0:0;4.254454:0.8020947:0:0;4.988469:0.01005745:0:0;10.38762:0.006734772:0:0;11.13765:0.9838786:0:0;11.98174:0.007029551:0:0");
						this.animation[1] = ca;
					}
					{
						// The MapPrepare camera receives a callback that moves the race on to
						// classicStartProcess.
						this.race.environment.cameraController = new MapPrepare
							(this.race, () => {this.race.SetState(RaceState.classicStartProcess);});

						// Member 0 starts from rest with its gearbox reset, and the wheel rotation
						// of both cars is locked while the curves move them.
						this.race.members[0].physic.gearBox.Reset();
						this.race.members[0].physic.velocity = Vector3.zero;

						this.race.members[0].physic.LockWheelsRotation(true);
						if (this.race.members[1] != null)
							this.race.members[1].physic.LockWheelsRotation(true);

						SoundManager.PlayIntarface("race.amb_vozglas_langth",1f,false);
					}

					break;

				case RaceState.classicStartProcess:
					this.race.members[0].physic.LockRotation(true);
					if (this.race.members[1] != null)
						this.race.members[1].physic.LockRotation(true);
					this.swoosh = new Swoosh(this.race.members[0].physic);

					break;
				case RaceState.ended:
					var ca1 = new CarAnimation();
					{
						SkidSmokeEmitter nn = new SkidSmokeEmitter(this.race.members[0].physic);
						ca1.positionZ = Common.CurveDeserealize("-0.001536675:401.664:29.9853:29.9853;2.977339:435.1654:0.1822093:0.1822093");
						ca1.positionX = Common.CurveDeserealize("0:4.2:0:0;2.987469:-0.01592544:0:0");
						ca1.rotationY = Common.CurveDeserealize("-0.003046177:-0.03983688:0:0;0.5762638:-3.911186:-22.44817:-22.44817;1.667887:-73.36295:1.007026:1.007026;2.990648:-44.70335:12.37904:12.37904");
						ca1.steer = Common.CurveDeserealize("-0.03122868:0.2098961:0:0;0.281244:4.560605:47.99754:47.99754;0.8799587:47.05127:13.33654:13.33654;1.429548:45.71297:-29.05241:-29.05241;2.139374:-37.34398:-16.94374:-16.94374;2.972836:-40.70281:0:0");
						ca1.throttle = Common.CurveDeserealize("0:1:0:0;1.3:0:-1.420049:-1.420049");
						// From here on, member 0 is moved only by the finish curves, so player
						// input is switched off.
						this.race.enableUserControl = false;
						this.animation[0] = ca1;
					}
					{
						this.race.environment.cameraController = new CarFinish( race.members[0].physic);
					}
					// Wheels 2 and 3 get blockAngularVelocity, and Update sets their angular
					// velocity from the movement of wheel 2.
					this.race.members[0].physic.suspensionPhysic[2].blockAngularVelocity = true;
					this.race.members[0].physic.suspensionPhysic[3].blockAngularVelocity = true;

					this.race.members[0].physic.LockRotation(false);
					if (this.race.members[1] != null)
						this.race.members[1].physic.LockRotation(false);

					this.race.members[0].physic.LockTransform(true);

					// The finish curves start at time 0, so the clock restarts.
					this.progress = 0;
					break;
			}
		}

		/// <summary>
		/// Curves are keyed by progress in seconds; torques are multiplied by 1000 when applied,
		/// and steer is in degrees and converted to radians in Update.
		/// </summary>
		struct CarAnimation
		{
			public AnimationCurve positionZ;

			public AnimationCurve positionX;


			public AnimationCurve rotationY;



			public AnimationCurve torqueX;

			public AnimationCurve torqueZ;

			public AnimationCurve throttle;

			public AnimationCurve steer;
		}

		void UpdateAnimations()
		{
			var membeer = this.race.members[0];
			var state = this.race.state;
			var members = this.race.members;
			for (var i = 0; i < this.animation.Length; i++)
			{
				if (this.race.members[i] == null)
					continue;
				var physic = members[i].physic;

				var anim = this.animation[i];

				var lastZ = physic.position.z;

				physic.position.z = anim.positionZ.Evaluate(progress);
				// Lane x comes from the index: 1 - 2i gives 4.25 for member 0 and -4.25 for member
				// 1.
				physic.position.x = (1 - (i << 1)) * 4.25f;

				// The speed from this frame's z change sets each wheel's spin to match: 0.5 m in
				// 0.02 s is 25 m/s, which on a 0.33 m wheel is about 75.8 rad/s.
				var vZ = (physic.position.z - lastZ) / Time.deltaTime;

				var suspensions = physic.suspensionPhysic;
				for (var j = 0; j < 4; j++)
				{
					suspensions[j].angularVelocity = vZ / suspensions[j].currentWhlRadius;
				}

				physic.SynchModel();
				physic.ApplayTorque(new Vector3(anim.torqueX.Evaluate(progress) * 1000, 0, anim.torqueZ.Evaluate(progress) * 1000));
				physic.control.throttle = anim.throttle.Evaluate(progress);
			}
		}

		public override void Update(float dT)
		{
			base.Update(dT);


			if (this.race.members == null)
				return;
			var membeer = this.race.members[0];
			var state = this.race.state;
			var members = this.race.members;
			Debug.Log(state);

			switch (state)
			{



				case RaceState.startPrepare:
					// startPrepare and ended advance the clock by Time.deltaTime rather than dT.
					this.progress += Time.deltaTime;

					UpdateAnimations();

					break;
				case RaceState.ended:
					this.progress += Time.deltaTime;
					var physic = members[0].physic;
					;
					var anim = this.animation[0];
					physic.position.x = anim.positionX.Evaluate(progress);
					physic.position.z = anim.positionZ.Evaluate(progress);


					var euler = physic.rotation.eulerAngles;
					euler.y = anim.rotationY.Evaluate(progress);
					var rotation = Quaternion.Euler(euler);
					physic.velocity = Vector3.zero;
					physic.rotation = rotation;
					physic.rotationInv = Quaternion.Inverse(rotation);

					physic.control.steerAngle = anim.steer.Evaluate(progress) * Mathf.Deg2Rad;

					var whlPoint = physic.PointToWorld(physic.suspensionPhysic[2].basePoint);
					// Wheel 2's travel along its forward direction since the last frame, divided
					// by the time and the wheel radius, gives the spin shared by wheels 2 and 3.
					var whlProgress = Vector3.Dot(whlPoint - laspPos, physic.suspensionPhysic[2].forwardDirection);
					laspPos = whlPoint;
					physic.suspensionPhysic[3].angularVelocity = 
						physic.suspensionPhysic[2].angularVelocity = whlProgress / Time.deltaTime / physic.suspensionPhysic[2].currentWhlRadius;

					physic.SynchModel();

					break;
				case RaceState.inProgress:

					for (var i = 0; i < 2; i++)
					{
						var member = this.race.members[i];
						if (member == null) continue;
						var carPhysic = member.physic;

						var progress = member.progress;

						// Negative reaction and to100 values mean not yet recorded; reaction is
						// set the first time the clutch flag is on.
						if (carPhysic.gearBox.clutch && progress.reaction < 0)
						{
							progress.reaction = this.stateTime;
						}

						// 27.7777 m/s is 100 km/h, and the recorded time gets a random offset of
						// up to 0.0075 s either way.
						if ((carPhysic.velocity.z > 27.7777f) && progress.to100 < 0)
						{
							progress.to100 = this.stateTime + Random.Range(-0.0075f, 0.0075f);
						}

						var p = carPhysic.position;

						// The finish is at z = 402.25; since the car is already past it, t is
						// negative and backs the time up to the crossing: at 403.25 m and 40 m/s,
						// t is -0.025, so a stateTime of 12.0 gives 11.975.
						if (p.z > 402.25 && !member.progress.raceEnded)
						{
							member.progress.raceEnded = true;
							float t = (402.25f - p.z) / member.physic.velocity.z;

							member.progress.raceTime = this.stateTime + t;

						}

						// swoosh exists only after classicStartProcess, so this state must follow
						// that one.
						this.swoosh.Update();
					}

					if (this.race.members[0].progress.raceEnded)
					{
						if (this.race.members[1] != null && !this.race.members[1].progress.raceEnded)
						{
							// An opponent still short of the line gets a time extrapolated at its
							// current speed: being 10 m short at 40 m/s adds 0.25 s.
							var t = (402.25f - this.race.members[1].physic.position.z) / this.race.members[1].physic.velocity.z;
							this.race.members[1].progress.raceTime = this.stateTime + t;
						}
						// Member 0 wins when there is no opponent or when its time is strictly
						// lower, so a tie counts as a loss.
						if (this.race.members[1] == null || this.race.members[0].progress.raceTime < this.race.members[1].progress.raceTime)
						{
							SoundManager.PlayIntarface("race.race_win", 0.7f, false);
							this.race.members[0].progress.winner = true;
						}
						else
						{
							SoundManager.PlayIntarface("race.race_lose", 0.7f, false);
							this.race.members[0].progress.winner = false;
						}

						this.race.EndRace(this.race.members[0].progress.winner);

						MusicManager.Disable(true);
					}

					break;
				default:
					break;
			}
		}
	}
}
