/*
 * Simulates one rigid box. Callers queue forces, torques and accelerations through the Applay
 * methods, and IntegratePhysic advances velocity, position and rotation by world.timeStep, then
 * clears what was queued. Impulses and static contacts change velocities at once. The inertia
 * tensor is diagonal in local axes, so each torque direction is rotated by rotationInv before it
 * is weighed against it.
 */
using System;
using UnityEngine;

namespace DB.Physic
{
	public class Body
	{
		private Vector3 acceleration = new Vector3();
		private Vector3 force = new Vector3();
		private Vector3 angularAcceleration = new Vector3();
		private Vector3 torque = new Vector3();
		public Vector3 velocity = new Vector3();
		public Vector3 angularVelocity = new Vector3();

		public Action onUpdate;

		private Vector3 _size;
		private float _mass;
		private float massInv;
		private Vector3 inertiaTensor;

		private Vector3 _up = Vector3.up;
		private Vector3 _right = Vector3.right;
		private Vector3 _forward = Vector3.forward;
		public Quaternion rotation = Quaternion.identity;
		public Quaternion rotationInv = Quaternion.identity;

		public Vector3 position = new Vector3();

		public readonly World world;

		private bool lockRotation = false;
		private bool lockAngularvelocity = false;
		protected bool lockTransform = false;
		protected bool lockPosition = false;

		public Body(World world)
		{
			this.world = world;
		}

		public float mass
		{
			get
			{
				return _mass;
			}

			set
			{
				_mass = value;
				// Every force and impulse multiplies by this reciprocal; a mass of zero makes it
				// infinite.
				massInv = 1f / value;
			}
		}

		public Vector3 size
		{
			get
			{
				return _size;
			}

			set
			{
				_size = value;
			}
		}

		public void UpdateTensor()
		{
			// Solid-box inertia (m/12)(b² + c²) per local axis; with mass 1200 and size
			// 1.45×1.39×4.08, x = 100 × (1.93 + 16.65) ≈ 1858. Call this after mass and size are
			// set.
			inertiaTensor = new Vector3
			(
				(1f / 12f) * mass * (size.y * size.y + size.z * size.z),
				(1f / 12f) * mass * (size.x * size.x + size.z * size.z),
				(1f / 12f) * mass * (size.y * size.y + size.x * size.x)
			);
		}

		public Vector3 up
		{
			get
			{
				return _up;
			}
		}

		public Vector3 right
		{
			get
			{
				return _right;
			}
		}

		public Vector3 forward
		{
			get
			{
				return _forward;
			}
		}

		public Vector3 PointToWorld(Vector3 localPoint)
		{
			return position + rotation * localPoint;
		}

		public Vector3 VectorToWorld(Vector3 localVector)
		{
			return rotation * localVector;
		}

		public Vector3 VelocityAtWorldPoint(Vector3 worldPoint)
		{
			return velocity + Vector3.Cross(angularVelocity, worldPoint - position);
		}

		public Vector3 VelocityAtLocalPoint(Vector3 localPoint)
		{
			// The offset is used as given, without rotating it by rotation.
			return velocity + Vector3.Cross(angularVelocity, localPoint);
		}

		public void LockRotation(bool locked)
		{
			lockRotation = locked;

			if (locked)
			{
				// Locking drops the yaw angle at once; IntegratePhysic drops it again after every
				// rotation step.
				Vector3 angles = rotation.eulerAngles;
				angles.y = 0;
				rotation = Quaternion.Euler(angles);
			}
		}

		public void LockAngularVelocity(bool locked)
		{
			lockAngularvelocity = locked;
		}

		public void LockTransform(bool locked)
		{
			lockTransform = locked;
		}

		public void LockPosition(bool locked)
		{
			lockPosition = locked;
		}

		public void IntegratePhysic()
		{
			if (lockTransform == true) return;
			float step = world.timeStep;

			// Velocity changes before position, so position moves with the new velocity.
			acceleration += force * massInv * step;
			velocity += acceleration * step;

			float torqueMagn = torque.magnitude;

			if (lockRotation == true) velocity.x = 0;
			if(lockPosition == true)
			{
				velocity.x = 0;
				velocity.z = 0;
            }

			position += velocity * step;

			if (torqueMagn > 0)
			{
				// The effective inertia about the torque axis in local space, Ix·nx² + Iy·ny² +
				// Iz·nz², divides the world torque.
				Vector3 worldTorqueN = rotationInv * (torque / torqueMagn);
				float angularAccelerationInv = 1f / (inertiaTensor.x * (worldTorqueN.x * worldTorqueN.x) + inertiaTensor.y * (worldTorqueN.y * worldTorqueN.y) + inertiaTensor.z * (worldTorqueN.z * worldTorqueN.z));
				angularAcceleration.x += torque.x * angularAccelerationInv;
				angularAcceleration.y += torque.y * angularAccelerationInv;
				angularAcceleration.z += torque.z * angularAccelerationInv;
			}

			angularVelocity += angularAcceleration * step;


			if (lockAngularvelocity == true)
			{
				angularVelocity.y = 0;
			}


			float velocityMagn = angularVelocity.magnitude;

			if (velocityMagn != 0)
			{
				// Turns |ω|·step radians, passed in degrees: |ω| = 2 at step 0.01 is 1.146°.
				Quaternion deltaRotation = Quaternion.AngleAxis((velocityMagn * step) * Mathf.Rad2Deg, angularVelocity * (1f / velocityMagn));
				rotation = deltaRotation * rotation;
				
				if (lockRotation == true)
				{
					Vector3 angles = rotation.eulerAngles;
					angles.y = 0;
					rotation = Quaternion.Euler(angles);
				}

				// rotationInv and the up, right and forward axes are refreshed only in this
				// branch, so they stay as they were while angular velocity is exactly zero.
				rotationInv = Quaternion.Inverse(rotation);
				_up = rotation * Vector3.up;
				_right = rotation * Vector3.right;
				_forward = rotation * Vector3.forward;

				// Above 0.5 the magnitude loses 0.0001 per step (2 becomes 1.9999); below, it is
				// scaled by 0.9998.
				if (velocityMagn > 0.5f)
				{
					angularVelocity = angularVelocity * ((velocityMagn - 0.0001f) / velocityMagn);
				}
				else
				{
					angularVelocity = angularVelocity * 0.9998f;
				}
			}

			// Queued forces and torques last one step and must be applied again before each call.
			force = Vector3.zero;
			acceleration = Vector3.zero;

			torque = Vector3.zero;
			angularAcceleration = Vector3.zero;
		}

		public void ApplayAcceleration(Vector3 acceleration)
		{
			this.acceleration += acceleration;
		}

		public void ApplayForce(Vector3 force)
		{
			// Goes straight into acceleration, which IntegratePhysic scales by the step and then
			// clears.
			acceleration += force * massInv;
		}

		public void ApplayForce(Vector3 force, Vector3 point)
		{
			acceleration += force * massInv;

			Vector3 worldTorque = Vector3.Cross(point - position, force);			
			torque.x += worldTorque.x;
			torque.y += worldTorque.y;
			torque.z += worldTorque.z;
		}

		public void ApplayForceHandle(Vector3 force, Vector3 point)
		{		
			Vector3 worldTorque = Vector3.Cross(point - position, force);
			torque.x += worldTorque.x;
			torque.y += worldTorque.y;
			torque.z += worldTorque.z;
		}

		public void ApplayTorque(Vector3 torque)
		{
			this.torque.x += torque.x;
			this.torque.y += torque.y;
			this.torque.z += torque.z;
		}

		public void ApplayTorqueLocal(Vector3 torque)
		{
			torque = rotation * torque;
			this.torque.x += torque.x;
			this.torque.y += torque.y;
			this.torque.z += torque.z;
		}

		public void ApplayImpulse(Vector3 impulse, Vector3 point)
		{
			velocity += impulse * massInv;

			Vector3 rVector = point - position;
			Vector3 worldTorque = Vector3.Cross(point - position, impulse);

			float torqueMagn = worldTorque.magnitude;

			if (torqueMagn > 0)
			{
				Vector3 worldTorqueN = worldTorque / torqueMagn;
				Vector3 localTorque = rotationInv * worldTorqueN;
				// Angular velocity changes by r × J divided by the inertia about that axis, found
				// as in IntegratePhysic.
				float angularVelocityInv = 1f / (inertiaTensor.x * (localTorque.x * localTorque.x) + inertiaTensor.y * (localTorque.y * localTorque.y) + inertiaTensor.z * (localTorque.z * localTorque.z));
				angularVelocity.x += worldTorque.x * angularVelocityInv;
				angularVelocity.y += worldTorque.y * angularVelocityInv;
				angularVelocity.z += worldTorque.z * angularVelocityInv;
			}
		}

		public void HitStaticCollider(Vector3 contactPoint, Vector3 normal, float penetration)
		{
			// ContactWithStatic already applies 0.45·λ and returns it; another 0.3 of that follows
			// here. Falling at 2 onto an upward normal straight below the centre with mass 1000
			// gives λ = 2000, so velocity goes −2 + 0.9 + 0.27 = −0.83. The body is then moved out
			// along the normal by 20% of the penetration.
			Vector3 impulse = normal * ContactWithStatic(contactPoint, normal) * 0.3f;
			ApplayImpulse(impulse, contactPoint);
			position += normal * (penetration * 0.2f);
		}

		private float ContactWithStatic(Vector3 contactPoint, Vector3 normal)
		{
			Vector3 jacB = normal;
			Vector3 jacA = Vector3.Cross(contactPoint - position, normal);
			Vector3 jacAN = jacA.normalized;
			Vector3 jacAInL = rotationInv * jacAN;
			float jInvIA =  1f / (inertiaTensor.x * (jacAInL.x * jacAInL.x) + inertiaTensor.y * (jacAInL.y * jacAInL.y) + inertiaTensor.z * (jacAInL.z * jacAInL.z));

			// Infinity or NaN, as from a zero lever arm, drops the angular term.
			if(!(jInvIA <= float.MaxValue) || !(jInvIA >= float.MinValue))
            {
				jInvIA = 0;
            }

			float elements = (Vector3.Dot(jacB, velocity) + Vector3.Dot(jacA, angularVelocity));
			float denominatorElements = Vector3.Dot(jacB, jacB) * massInv + Vector3.Dot(jacA, jacA) * jInvIA;
			// λ = −(J·v)/(J M⁻¹ Jᵀ), where J·v is the normal speed of the contact point; only a
			// positive λ, an approaching contact, is applied.
			float lambda = -elements / denominatorElements;
			
			if (lambda > 0)
			{
				lambda *= 0.45f;
				ApplayImpulse(normal * lambda, contactPoint);
				return lambda;
			}
			return 0;
		}
	}

}
