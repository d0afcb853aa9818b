/*
 * Runs a burnout tire-warming sequence in which throttle moves currentRatio up or down at 0.45 per
 * second, and currentRatio sets the engine ratio. Once currentRatio passes a readiness mark, a
 * target ratio wanders between random turning points. Progress grows while currentRatio stays
 * within optimalZone of that target and falls otherwise. The run completes when timeLast reaches
 * zero or peak progress hits 1, and it reports the peak through onComplited. While a car is
 * attached, each Update also spins the driven wheels, pushes the car at their last contact points
 * and feeds a BurnoutHeating effect; DetachCar unlocks the wheels and clears carPhysic, which
 * stops Update.
 */
using UnityEngine;
using DB.Cars;

namespace DB.Physic.Car
{
	public class TireHeating
	{
		float preheat;
		public CarPhysic carPhysic { get; protected set; }
		public float progress;
		public float maximumProgress;
		public float currentRatio;
		public float optimalRation;
		float changeThreshold;
		bool changeUp;
		public float throttle;
		public bool isOptimal;
		float _angle;
		Suspension[] suspensions = null;
		Suspension[] freeSuspension = null;
		float efficience = 1.0f;

		float dirChangeDelay;
		float dirChangeIntens;

		public float optimalZone;

		const float changeSpeedMul = 0.45f;
		public float timeLast;
		public bool ready;
		public System.Action onReady;

		BurnoutHeating effect;
		Race.RaceMember player;

		float optimalZoneMax;
		float optimalZoneMin;

		public GUI.Race.Heating.TireHeating gui;

		/// <summary>
		/// Back and full drive heat suspensions 0 and 1, and front drive heats 2 and 3. A positive
		/// preheat is both the starting progress and the floor that progress cannot fall below.
		/// </summary>
		public TireHeating(Race.RaceMember player, HeatingParams heatingData)
		{
			
			this.player = player;
			optimalRation = 0.5f;
			changeUp = UnityEngine.Random.value >= 0.5f;
			carPhysic = player.car.physic;
			switch ( carPhysic.drive.driveType )
			{
				case DriveType.back:
				suspensions = new Suspension[2] { player.car.physic.suspensionPhysic[0], player.car.physic.suspensionPhysic[1] };
				freeSuspension = new Suspension[2] { player.car.physic.suspensionPhysic[2], player.car.physic.suspensionPhysic[3] };
				break;
				
				case DriveType.full:
				suspensions = new Suspension[2] { player.car.physic.suspensionPhysic[0], player.car.physic.suspensionPhysic[1] };
				freeSuspension = new Suspension[2] { player.car.physic.suspensionPhysic[2], player.car.physic.suspensionPhysic[3] };
				break;
				
				case DriveType.front:
				suspensions = new Suspension[2] { player.car.physic.suspensionPhysic[2], player.car.physic.suspensionPhysic[3] };
				freeSuspension = new Suspension[2] { player.car.physic.suspensionPhysic[0], player.car.physic.suspensionPhysic[1] };
				break;
			}
			UpdateThreshold();

			timeLast = 7.0f;
			
			carPhysic.LockWheelsRotation(true);
			effect = new BurnoutHeating(player);
			
			preheat = heatingData.preheat;
			if ( preheat > 0.0f )
			{
				progress = preheat;
				maximumProgress = preheat;
			}
			// Zone half-width narrows from max to min as progress rises. Example: a baseWidth of
			// 10 gives a max of 0.119 and a min of 0.0238, which is raised to the 0.024 floor.
			optimalZoneMax = heatingData.baseWidth * 0.011905f;
			optimalZoneMin = optimalZoneMax * 0.2f;
			if ( optimalZoneMin < 0.024f ) optimalZoneMin = 0.024f;
			optimalZone = optimalZoneMin;
			efficience = heatingData.efficiency;
		}

		public bool complited { get; private set; }
		public event System.Action<float> onComplited;

		void UpdateThreshold()
		{
			// Next turning point for the wandering target: 0.6 to 0.85 while rising, 0.35 to 0.55
			// while falling.
			if ( changeUp )
			{
				changeThreshold = UnityEngine.Random.Range( 0.6f, 0.85f );
			}
			else
			{
				changeThreshold = UnityEngine.Random.Range( 0.35f, 0.55f );
			}
		}

		/// <summary>
		/// With timeLast at 0, the next Update that runs the heating step completes it.
		/// </summary>
		public void Skip()
		{
			ready = true;
			timeLast = 0;
		}

		public void DetachCar()
		{
			Debug.Log("Detouch car!");
			carPhysic.control.throttle = 0.8f;
			carPhysic.gearBox.ChangeUp(true);
			carPhysic.LockWheelsRotation(false);
			carPhysic = null;
			
			effect.Detach();
		}

		/// <summary>
		/// Ignored after completion; otherwise it starts the wandering target at once and shortens
		/// the remaining time.
		/// </summary>
		public void ForcedStart( float timeReduce )
		{
			if ( complited )
				return;
			
			ready = true;
			changeUp = Random.value > 0.5f;
			UpdateThreshold();
			timeLast -= timeReduce;

            if (onReady != null)
                onReady();
		}

		public void Update()
		{
			if ( carPhysic == null )
				return;
			
			float dt = carPhysic.world.deltaTime;

			if ( !complited )
			{
				if (throttle > 0)
				{
					currentRatio += dt * changeSpeedMul;
				}
				else
				{
					currentRatio -= dt * changeSpeedMul;
				}

				carPhysic.control.throttle = throttle * 0.4f;
			}

			if ( currentRatio < 0 ) currentRatio = 0;
			if ( currentRatio > 1 ) currentRatio = 1;
			
			carPhysic.engine.currentRatio = Mathf.Lerp( 60.0f, carPhysic.engine.maxRatios, currentRatio );

			if ( !ready )
			{
				optimalZone = optimalZoneMax * (1 - progress) + optimalZoneMin * progress;
				
				// Readiness comes when currentRatio exceeds 0.5 minus three quarters of the zone;
				// with a zone of 0.1 that means above 0.425.
				if ( ready = currentRatio > (0.5f - optimalZone * 0.75f) )
				{
					ready = true;
					changeUp = Random.value > 0.5f;
					UpdateThreshold();
					if ( onReady != null )
						onReady();
				}
			}

			if ( ready && !complited )
			{
				if ( changeUp )
				{
					optimalRation += dt * changeSpeedMul;
					if ( optimalRation >= changeThreshold )
					{
						changeUp = !changeUp;
						UpdateThreshold();
					}
				}
				else
				{
					optimalRation -= dt * changeSpeedMul;
					if ( optimalRation <= changeThreshold )
					{
						changeUp = !changeUp;
						UpdateThreshold();
					}
				}
				
				timeLast -= carPhysic.world.deltaTime;

				optimalZone = optimalZoneMax * (1 - progress) + optimalZoneMin * progress;
				// Inside the zone progress rises 0.45 per second, and outside it falls 0.35 per
				// second but not below preheat; maximumProgress keeps the peak.
				isOptimal = currentRatio >= (optimalRation - optimalZone) && currentRatio <= (optimalRation + optimalZone);
				
				if ( isOptimal )
				{
					progress += dt * changeSpeedMul;
				}
				else
				{
					progress -= dt * 0.35f;
					if (progress < preheat) progress = preheat;
				}

				if ( progress > 1 ) progress = 1;
				if ( progress < 0 ) progress = 0;
				if ( maximumProgress < progress ) maximumProgress = progress;

				if ( timeLast <= 0 || maximumProgress == 1.0f )
				{
					complited = true;
					carPhysic.control.throttle = 0.0f;
					onComplited(maximumProgress);
				}
			}
			
			// Wheel spin is 30 × currentRatio^0.4 and is written into both driven wheels' angle
			// and spin.
			float appliedTorque = Mathf.Pow( currentRatio, 0.4f ) * 30;
			_angle += appliedTorque * dt;
			
			dirChangeDelay -= dt;
			if ( dirChangeDelay <= 0 )
			{
				dirChangeDelay = Random.Range(0.1f, 0.3f);
				dirChangeIntens = Random.value;
				
				// Every 0.1 to 0.3 s the force split is rerolled as a random value plus yaw in
				// degrees, wrapped to ±180, divided by 15 and clamped to 0..1. Example: random 0.3
				// at yaw 7.5° gives 0.8, which puts 80% of the force on the first driven wheel.
				float ry = carPhysic.rotation.eulerAngles.y;
				if ( ry < 180 )
				{
					dirChangeIntens += ry / (7.5f * 2.0f);
				}
				else
				{
					dirChangeIntens += (ry - 360) / (7.5f * 2.0f);
				}
				if ( dirChangeIntens < 0 ) dirChangeIntens = 0;
				if ( dirChangeIntens > 1 ) dirChangeIntens = 1;
			}
			
			// Example: currentRatio 1, full throttle and zero peak progress give 1 × 1 × 0.2 ×
			// 70000 = 14000.
			float appliedForce = (currentRatio * (0.5f + 0.5f * throttle) * (0.2f + maximumProgress * 0.2f)) * 70000;
			
			Vector3 applyForceVector = new Vector3( 0, -1, 1.0f );
			
			Suspension s = suspensions[0];
			s.angle = _angle;
			s.angularVelocity = appliedTorque;
			carPhysic.ApplayForceHandle( applyForceVector * appliedForce * dirChangeIntens, s.lastContactPoint );
			
			s = suspensions[1];
			s.angle = _angle;
			s.angularVelocity = appliedTorque;
			carPhysic.ApplayForceHandle( applyForceVector * appliedForce * (1 - dirChangeIntens), s.lastContactPoint );
			
			effect.ratio = currentRatio;
			
			if ( !complited )
			{
				effect.progress = maximumProgress;
			}
			else
			{
				effect.progress = 0;
			}
			effect.currentProgress = progress;
			effect.Update();
			
		}
	}
}
