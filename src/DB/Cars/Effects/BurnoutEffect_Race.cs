/*
 * Emits burnout smoke at the wheel contact points that are skidding. The constructor places a
 * particle system prefab under the car's mass center and keeps the car's suspension array. Update
 * then emits one particle per frame for each landed wheel whose skid exceeds 0.05. The static
 * constructor builds the two smoke tints and the skid-to-size curve once, and all instances share
 * them.
 */
using UnityEngine;
using DB.Physic.Car;
using LanteTra.Tools.Unity;

namespace DB.Cars.Effects
{
	public class BurnoutEffect_Race
	{
		static Color32 smokeColor_1;
		static Color32 smokeColor_2;

		static AnimationCurve sizeBySkid;

		public BurnoutEffect_Race(Car car, GameObject sourceHolder)
		{
			// The prefab is parented to the mass center so the emitter travels with the car.
			// Particles are placed with explicit world positions at the contact points.
			var effectOBJ = Object.Instantiate(Resources.Load("misc/effect/burnout/skid")) as GameObject;
			effectOBJ.transform.parent = car.massCenterTransform;
			effectOBJ.transform.localPosition = Vector3.zero;

			this.suspension = car.physic.suspensionPhysic;
			smokeParticles = effectOBJ.GetComponent<ParticleSystem>();
		}

		static BurnoutEffect_Race()
		{
			smokeColor_1 = new Color32(160, 160, 160, 127);
			smokeColor_2 = new Color32(120, 120, 120, 160);
			sizeBySkid = Common.CurveDeserealize("-0.001826484:0.1997041:1.31337:1.31337;1:1:0.08099306:0.08099306");
		}

		public void Prepare()
		{
		}

		ParticleSystem smokeParticles;
		Suspension[] suspension;


		public virtual void Update()
		{
			float maxSkid = 0f;

			for (int i = 0; i < suspension.Length; i++) {
				Suspension susp = suspension[i];
				// Wheels in the air or with skid at or below 0.05 emit nothing, even if they are
				// spinning.
				if (susp.skidValue > 0.05 && susp.landed) {
					Vector3 lastContactPoint = susp.lastContactPoint;
					// Particles start 0.2 units above the last contact point.
					lastContactPoint.y += 0.2f;
					ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
					emitParams.startLifetime = 2f;
					// Each particle gets a random tint between the lighter, more transparent gray
					// and the darker, denser one.
					emitParams.startColor = Color32.Lerp(smokeColor_1, smokeColor_2, UnityEngine.Random.value);
					emitParams.startSize = sizeBySkid.Evaluate(susp.skidValue);
					emitParams.position = lastContactPoint;
					smokeParticles.Emit(emitParams, 1);

					if (maxSkid < susp.skidValue) {
						maxSkid = susp.skidValue;
					}
				}
			}
		}
		public void Detach()
		{
		}

		public void Remove()
		{
		}
	}
}
