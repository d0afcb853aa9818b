/*
 * Models one wheel's spring, tire and ground contact against a flat plane at world y = 0 and feeds
 * the resulting forces into the owning CarPhysic. Setters and the car's settings and params events
 * fill in geometry, stiffness and pressure. Update then derives stroke, tire flattening, wheel
 * spin, traction and side grip, and leaves its results in public fields such as lastContactPoint
 * and angle. Indices 0 and 1 take the back parameters and other indices the front ones. pastStroke
 * and pastPen carry over between Update calls, so each result depends on the previous call.
 */
using UnityEngine;

using LanteTra.Tools.Unity;

using DB.Cars;

namespace DB.Physic.Car
{
	public class Suspension
	{
		private static AnimationCurve overratioByOverforce;
		private static AnimationCurve skidByOverforce;

		static Suspension()
		{
			overratioByOverforce    = Common.CurveDeserealize("0:0:2.402613:2.402613;1:1:-0.02745193:-0.02745193");
            skidByOverforce         = Common.CurveDeserealize("0.0009132419:0.004439135:2.995071:2.995071;1:1:-0.006504941:-0.006504941");
		}

		public Vector3 basePoint;
		public float suspMiminalHeihgt;
		public float suspStroke;
		public float suspStiffness;
		public float suspDamphing;
		public float targetLength;
		public float whlDiskRadius;
		public float whlTireHeight;
		public float whlWidth;
		public float whlAirPressure;
		public float whlPenetration;

		public float suspCurrentStroke;
		public float currentDump;
		public float pastStroke;
		public float currentStiffness;
		public float currentWhlRadius;
		public float currentSideSlip;
		public float currentSideForce;
		/// <summary>
		/// Depth the wheel sinks below the ground before clamping; a positive value means it is
		/// pushed into the plane.
		/// </summary>
		public float needOffset;

		public float steer;
		public Quaternion steerRotation;

		CarPhysic car;
		AnimationCurve sideFriction;
		public float driveMoment;
		public float driveMomentInv;
		public float motorTorque;
		public float breakTorque;
		public float currentTraction;
		public float angle;
		public float angularVelocity;
		public float aditionAngularVelocity;
		public bool blockAngularVelocity;
		public float sizeModif;
		public Vector3 lastContactPoint;
		public Vector3 forwardDirection;

		int index;
		public bool isSkiding;
		float gripCoeffecient;
		float gripBonus = 1.0f;

		public float skidValue;
		private TirePressureSettings currentTireSettings;
		private float basePressure;
		private float pastPen;
		public bool landed;

		/// <summary>
		/// Base pressure starts at 0, so whlAirPressure stays 0 until SetWheelParams or a wheels
		/// params change sets it.
		/// </summary>
		public Suspension( CarPhysic car, int index, TirePressureSettings tireSettings )
		{
			this.car = car;
			sideFriction = Common.CurveDeserealize( "0:0:1.519536:1.519536;1.48467:1.488659:0.003918315:0.05417995;2.518344:0.8173196:0:0" );
			motorTorque = 0.0f;
			driveMoment = 1.0f;
			driveMomentInv = 1.0f / driveMoment;
			gripCoeffecient = 0.2f;
			this.index = index;
			car.car.onSettingsSwitched += CarSettingsChanged;
			car.car.onParamsChanged += CarParamsChanged;

			currentTireSettings = tireSettings;
		}

		void CarSettingsChanged( CarSettings newSettings, SettingsChangedMask mask )
		{
			// Keeps the stored base pressure and swaps only the tire-setting modifier.
			if ( (mask & SettingsChangedMask.tire) != 0 )
			{
				currentTireSettings = newSettings.pressure;
				whlAirPressure = GetModifedPressure(basePressure);
			}
		}
		void CarParamsChanged( ParamsChangedMask mask )
		{
			if ( ( mask & ParamsChangedMask.suspension ) != 0 )
			{
				SuspensionParams param = (index < 2) ? car.car.backSuspension : car.car.forwardSuspension;
				suspMiminalHeihgt = param.fixedHeight;
				suspStroke = param.stroke;
				suspStiffness = param.stiffness;
				suspDamphing = param.damping;
			}
			
			if (( mask & ParamsChangedMask.wheels) != 0 )
			{
				WheelParams param = (index < 2) ? car.car.backWheel : car.car.frontWheel;
				SetWheelParams(param.radius, param.tyreHeight, param.width, param.pressure);
			}
		}

		void SuspensionSettingChanged( CarSettings settings, SettingsChangedMask mask )
		{
			if ( ( mask & SettingsChangedMask.suspension ) != 0 )
			{
				if ( index < 2 )
				{
					suspMiminalHeihgt = settings.suspension.lengthBack;
				}
				else
				{
					suspMiminalHeihgt = settings.suspension.lengthFrwd;
				}
			}
		}

		public void SetWheelParams( float diskR, float tireHeight, float width, float pressure )
		{
			whlDiskRadius = diskR;
			whlTireHeight = tireHeight;
			whlWidth = width;

			this.basePressure = pressure;
			whlAirPressure = GetModifedPressure(basePressure);
		}

		/// <summary>
		/// Positive settings raise pressure toward 1.2 times at 1, and negative ones lower it
		/// toward 0.85 times at -1; Mathf.Lerp clamps anything beyond those ends. Example: a
		/// setting of 0.5 gives 1.1 times the base.
		/// </summary>
		float GetModifedPressure( float basePressure )
		{
			if (currentTireSettings.pressure > 0 )
			{
				return basePressure * Mathf.Lerp( 1.0f, 1.2f , (float)(currentTireSettings.pressure) );
			}
			else if (currentTireSettings.pressure < 0 )
			{				
				return basePressure * Mathf.Lerp( 1.0f, 0.85f , -(float)(currentTireSettings.pressure) );
			}
			return basePressure;
		}

		public void SetSuspensionParams( float mheight, float stroke, float stiffness, float daphing, Vector3 basePoint )
		{
			suspMiminalHeihgt = mheight;
			suspStroke = stroke;
			suspStiffness = stiffness;
			suspDamphing = daphing;
			this.basePoint = basePoint;
		}

		public void SetGripCoeffecient( float grip )
		{
			gripCoeffecient = grip;
		}

		public void SetGripBonus( float bonus )
		{
			// A bonus of 0.25 multiplies grip by 1.25.
			gripBonus = 1.0f + bonus;
		}

		public void SetDriveMoment( float moment )
		{
			driveMoment = moment;
			driveMomentInv = 1.0f / moment;
		}

		public void SetTargetLength( float length )
		{
			targetLength = length;
		}

		public void Update( float deltaTime, bool ignoreDemp = false )
		{
			
			Vector3 wBasePoint  = car.PointToWorld( basePoint );
			Vector3 down        = -car.up;
			Vector3 forward     = car.forward;
			if ( steer != 0.0f )
			{
				// steer is in radians; 57.29578 converts it to degrees for AngleAxis about the
				// local down axis.
				steerRotation = Quaternion.AngleAxis( steer * 57.29578f, down );
				forward = steerRotation * forward;
			}
			else
			{
				steerRotation = Quaternion.identity;
			}
			forwardDirection = forward;

			Vector3 right = Vector3.Cross(forward, down);
			// A level or upward down means the car is on its side or roof, so no contact is
			// computed and angle does not advance.
			if ( down.y >= 0.0f ) return;

			// Ray length from the base point to y = 0 along the tilted down axis: a height of 0.5
			// with down.y = -0.5 gives 1.
			targetLength = -wBasePoint.y / down.y;
			
			Vector3 normal = Vector3.up;
			Vector3 contactPoint = wBasePoint + (down * targetLength);
			
			bool landed = true;
			
			float wholeSize = whlDiskRadius + whlTireHeight;
			// Stroke is extension: the ray length minus the fixed height and the wheel size, plus
			// the last call's penetration. Below zero the wheel is under the ground, so the car
			// gets a collision push of that depth. Above suspStroke the wheel hangs free.
			float stroke    = targetLength - suspMiminalHeihgt - wholeSize + whlPenetration;

			needOffset = -stroke;
			if ( stroke < 0.0f )
			{				
				car.HitStaticCollider( contactPoint, normal, -stroke );
				stroke = 0.0f;
			}
			
			if ( stroke > suspStroke )
			{
				landed = false;
				stroke = suspStroke;
			}

			// Positive while compressing; divided by deltaTime it becomes the rate that damping
			// scales.
			float speed = this.pastStroke - stroke;
			pastStroke = stroke;
			
			currentDump = ignoreDemp ? 0.0f : speed / deltaTime * suspDamphing;
			
			// Spring force rises as extension shrinks: suspStroke 0.2, stroke 0.05 and stiffness
			// 50000 give 7500, and full extension gives 0.
			float force = (suspStroke - stroke) * suspStiffness;
			
			// Penetration = size × (1 − sqrt(1 − n²)); n = 0.6 gives a root of 0.8, so a fifth of
			// the size. For n above 1, Sqrt returns NaN, which is replaced by 0, and then the cap
			// of 70% of tire height applies.
			float n     = (2 * force) / (whlAirPressure * whlWidth);
			float undr  = 1.0f - n * n;
			float sqr   = Mathf.Sqrt( undr );
			if ( undr < 0 ) sqr = 0;
			whlPenetration = wholeSize - sqr * wholeSize;
			if ( whlPenetration > whlTireHeight * 0.7f )
			{
				whlPenetration = whlTireHeight * 0.7f;
			}
			// Moves a fifth of the way to the new value per call, smoothing the loop in which
			// penetration feeds the next stroke.
			whlPenetration = Mathf.Lerp( pastPen, whlPenetration, 0.2f );
			pastPen = whlPenetration;


			suspCurrentStroke = stroke;
			currentStiffness = force;
			currentWhlRadius = whlDiskRadius + whlTireHeight - whlPenetration;
			
			this.landed = landed;

			if ( landed )
			{
				Vector3 velocity = car.VelocityAtWorldPoint( contactPoint );
				lastContactPoint = contactPoint;
				// Load is spring plus damping. The vertical push scales it by how upright the car
				// is, while traction and side grip use it unscaled.
				float deambedForce  = currentStiffness + currentDump;
				float upDot         = Vector3.Dot( normal, car.up );
				car.ApplayForce( normal * (deambedForce * upDot), contactPoint );

				// Rolling speed for this ground speed; deltaVelocity is how much faster the wheel
				// spins than that.
				float trueAngularVelocity = Vector3.Dot(velocity, forward) / currentWhlRadius;
				float deltaVelocity = angularVelocity - trueAngularVelocity;
				currentTraction = 0;
				
				if ( motorTorque != 0.0f )
				{					
					float dacceleration = deltaVelocity * driveMoment / deltaTime;

					float wheelTorque = motorTorque / currentWhlRadius;
					float baseWheelTorque = wheelTorque;
					// Drive force is torque over radius, limited by load × grip × bonus.
					float tractionMaxForce = deambedForce * gripCoeffecient * gripBonus;
					float overload = 0;
					
					if ( wheelTorque > tractionMaxForce )
					{
						isSkiding = true;
						// Excess force adds spin above rolling speed, averaged one part new to
						// eight parts old. Example: a force of 14400 against a limit of 2400 gives
						// overload 1.
						overload = (wheelTorque - tractionMaxForce) / 12000.0f;
						float addingVelocity = overratioByOverforce.Evaluate(overload) * 30;
						aditionAngularVelocity = (addingVelocity + aditionAngularVelocity * 8.0f) / 9.0f;
						angularVelocity = trueAngularVelocity + aditionAngularVelocity;
						wheelTorque = tractionMaxForce;

						skidValue = skidByOverforce.Evaluate(overload * 0.5f);
					}
					else if ( wheelTorque < -tractionMaxForce )
					{
						isSkiding = true;
						overload = wheelTorque + tractionMaxForce;
						// Excess reverse force slows the spin through driveMomentInv over the
						// step.
						angularVelocity += (overload * currentWhlRadius * driveMomentInv) * deltaTime;
						wheelTorque = -tractionMaxForce;
					}
					else
					{
						// Within grip, extra spin decays 5% per call and spare grip pulls spin
						// toward rolling speed, snapping to it when a step would overshoot.
						aditionAngularVelocity = aditionAngularVelocity * 0.95f;
						if ( deltaVelocity > 0 )
						{
							float estimatedTraction = tractionMaxForce - wheelTorque;
							if ( estimatedTraction > 0 )
							{
								float angularTraction = estimatedTraction * currentWhlRadius;
								float angularAcceleration = angularTraction * driveMomentInv * deltaTime;
								if ( angularAcceleration > deltaVelocity )
								{
									angularVelocity = trueAngularVelocity;
								}
								else
								{
									angularVelocity -= angularAcceleration;
								}
							}
						}

						if ( deltaVelocity < 0 )
						{
							float estimatedTraction = wheelTorque + tractionMaxForce;
							if ( estimatedTraction > 0 )
							{
								float angularTraction = estimatedTraction * currentWhlRadius;
								float angularAcceleration = angularTraction * driveMomentInv * deltaTime;
								if ( angularAcceleration > -deltaVelocity )
								{
									angularVelocity = trueAngularVelocity;
								}
								else
								{
									angularVelocity += angularAcceleration;
								}
							}
						}
					}
					car.ApplayForce(forward * wheelTorque, contactPoint);
					currentTraction = wheelTorque;
				}
				else if ( breakTorque != 0.0f )
				{
					// Reached only with zero motor torque. Braking force is capped at 90% of load,
					// and hitting the cap locks the wheel; the force opposes the rolling
					// direction.
					float maxTyreforce  = deambedForce * 0.9f;
					float wheelTorque   = breakTorque / currentWhlRadius;
					
					if ( wheelTorque > maxTyreforce)
					{
						wheelTorque = maxTyreforce;
						angularVelocity = 0.0f;
					}
					
					if (trueAngularVelocity > 0.0f)
					{
						car.ApplayForce( forward * -wheelTorque, contactPoint );
					}
					else
					{
						car.ApplayForce( forward * wheelTorque, contactPoint );
					}
				}
				else
				{
					// Free rolling: spin follows ground speed and skid clears, unless rotation is
					// locked, in which case skid state follows the last skidValue.
					if ( !blockAngularVelocity )
					{
						angularVelocity = trueAngularVelocity;
						isSkiding = false;
						skidValue = 0;
					}
					else
					{
						isSkiding = skidValue > 0.05f;
					}
				}

				currentSideSlip = Vector3.Dot( velocity, right );
				float sideSlip = (currentSideSlip > 0) ? currentSideSlip : -currentSideSlip;
				// Reads the friction curve at absolute lateral speed, scales it by load and
				// sizeModif, and signs the force against the slip.
				currentSideForce = sideFriction.Evaluate(sideSlip) * (currentStiffness + currentDump) * sizeModif;
				if ( currentSideSlip > 0 )
				{
					currentSideForce = -currentSideForce;
				}
				car.ApplayForce( right * currentSideForce, contactPoint );
			}

			// Spin angle advances even when the wheel is airborne.
			angle += angularVelocity * deltaTime;
		}
		
		public void UpdateEffects()
		{
		}
	}
}
