/*
 * Emits skid smoke through a single particle system parented to the car's mass centre. On each
 * Update call it emits one particle at the contact point of every landed wheel whose skid value
 * exceeds 0.05.
 */
using System;
using UnityEngine;
using Resources = UnityEngine.Resources;
using LanteTra;
using DB.Physic.Car;

namespace DB.Cars
{

    public class BurnoutEffect_Race
    {
        ParticleSystem smokeParticles;
        private int framesCount;

        Suspension[] suspension;

        public BurnoutEffect_Race(Car car, GameObject sourceHolder)
        {
            GameObject smokeGO = UnityEngine.Object.Instantiate(Resources.Load("misc/effect/burnout/skid")) as GameObject;
            smokeGO.transform.parent = car.massCenterTransform;
            smokeGO.transform.localPosition = Vector3.zero;

            suspension = car.physic.suspensionPhysic;

            smokeParticles = smokeGO.GetComponent<ParticleSystem>();
        }

        /// <summary>
        /// Static, so seeds keep increasing across all instances.
        /// </summary>
        static uint particleSeed;
        static Color32 smokeColor_1 = new Color32(160,160,160,127);
        static Color32 smokeColor_2 = new Color32(120,120,120,160);
        /// <summary>
        /// Maps a wheel's skid value to particle size; the curve is deserialized once and shared by
        /// all instances.
        /// </summary>
        static AnimationCurve sizeBySkid = LanteTra.Tools.Unity.Common.CurveDeserealize("-0.001826484:0.1997041:1.31337:1.31337;1:1:0.08099306:0.08099306");
        bool soundPlayed;

        public void Prepare()
        {

        }

        private float time = 0;

        public virtual void Update()
        {
            float maxSkid = 0;

            for (int i = 0; i < suspension.Length; i++)
            {
                Suspension sp = suspension[i];
                // Wheels in the air or barely sliding add nothing.
                if (sp.skidValue > 0.05 && sp.landed)
                {
                    // Each particle lives 2 and gets a random grey between the two static colours,
                    // a size from sizeBySkid, and a position 0.2 above the wheel's last contact
                    // point.
                    ParticleSystem.Particle particle = new ParticleSystem.Particle();

                    particle.lifetime = 2;
                    particle.startLifetime = 2;
                    particle.color = Color32.Lerp(smokeColor_1, smokeColor_2, UnityEngine.Random.value);
                    particle.size = sizeBySkid.Evaluate(sp.skidValue);

                    Vector3 pos = sp.lastContactPoint;
                    pos.y += 0.2f;

                    particle.position = pos;
                    particle.randomSeed = particleSeed++;
                    smokeParticles.Emit(particle);

                    if (maxSkid < sp.skidValue)
                        maxSkid = sp.skidValue;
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
