/*
 * Drives burnout smoke, wheel particles, tire audio and backfire bangs for one car, following the
 * contact point of a single driven wheel. The constructor instantiates two particle prefabs under
 * a holder object and starts two silent looping audio sources. Callers then set progress,
 * currentProgress and ratio and call Update each frame. Detach stops the audio and the emission in
 * Update, then registers an UpdatableObject that keeps emitting and following the wheel. That
 * object's completion calls Remove, which destroys the holder together with its children and audio
 * sources.
 */
using System;
using UnityEngine;
using Resources = UnityEngine.Resources;
using LanteTra;
using LanteTra.Tools.Unity;
using DB.Physic.Car;

namespace DB.Cars
{
    public class BurnoutEffect
    {
        private GameObject holder;
        private Transform holderTransform;
        private Transform carLocalTransform;
        private GameObject wheelSmokeGO;
        private Transform wheelTransform;
        private GameObject flowSmokeGO;
        private GameObject deffuseSmokeGO;
        private ParticleSystem flowSmoke, wheelSmoke;
        private CarPhysic carPhisyc;
        /// <summary>
        /// Inputs written by the caller: progress and ratio scale smoke amount, size and speed,
        /// while currentProgress crossfades the two tire sounds.
        /// </summary>
        public float currentProgress, progress, ratio;
        private Suspension susp;
        private AudioClip[] rollClips;
        private float[] rolClipRanges;
        private float flowEmit = 1;
        private float wheelEmit = 1;
        private int currentSound;
        private AudioSource audioSource, audioSource2;
        /// <summary>
        /// The two greys that each new particle colour is picked between. lastColor and
        /// particleSeed are static, so colour smoothing and seeds carry across every BurnoutEffect
        /// instance.
        /// </summary>
        private static Color32 smokeColor_1 = new Color32(140,140,140,115);
        private static Color32 smokeColor_2 = new Color32(80,80, 80,127);
        private static Color32 lastColor = smokeColor_1;
        private static uint particleSeed;
        private Material flowMaterial, wheelMaterial;
        private ParticleCollider particleColliderData;

        public BurnoutEffect(CarPhysic carPhisyc)
        {
            this.carPhisyc = carPhisyc;
            holder = new GameObject("burnoutHolder");
            holderTransform = holder.transform;

            flowSmokeGO = UnityEngine.Object.Instantiate(Resources.Load("misc/burnout")) as GameObject;
            wheelSmokeGO = UnityEngine.Object.Instantiate(Resources.Load("misc/wheelParticles")) as GameObject;

            flowMaterial = flowSmokeGO.GetComponent<Renderer>().material;
            wheelMaterial = wheelSmokeGO.GetComponent<Renderer>().material;


            carLocalTransform = carPhisyc.car.partsHolderTransform;

            rolClipRanges = new float[] { 0.2f, 0.85f };

            var tr = flowSmokeGO.transform;
            tr.parent = holderTransform;
            tr.localPosition = new Vector3(0, 0, 0.3f);
            tr.localRotation = Quaternion.Euler(0, 0, 0);

            tr = wheelSmokeGO.transform;
            tr.parent = holderTransform;
            tr.localPosition = new Vector3(0.08f, 0.38f, 0.00f);
            tr.localRotation = Quaternion.Euler(0, 180, 0);
            wheelTransform = tr;

            flowSmoke = flowSmokeGO.GetComponent<ParticleSystem>();
            wheelSmoke = wheelSmokeGO.GetComponent<ParticleSystem>();

            ParticleSystemRenderer r = wheelSmokeGO.GetComponent<ParticleSystemRenderer>();

            // Back drive follows suspensionPhysic[0] and front drive suspensionPhysic[2]; only
            // these two drive types choose a wheel to follow.
            switch (carPhisyc.drive.driveType)
            {
                case DriveType.back:
                    susp = carPhisyc.suspensionPhysic[0];
                    break;
                case DriveType.front:
                    susp = carPhisyc.suspensionPhysic[2];
                    break;
            }

            audioSource = holder.AddComponent<AudioSource>();
            audioSource.clip = CachManager.GetSound("race.tire_skid");
            audioSource.spread = 40;
            audioSource.minDistance = 40;
            audioSource.maxDistance = 45;
            audioSource.loop = true;
            audioSource.rolloffMode = AudioRolloffMode.Linear;
            // Both loops start at volume 0 and are faded by Update, so playback runs continuously
            // and only loudness changes.
            audioSource.volume = 0;
            audioSource.Play();

            audioSource2 = holder.AddComponent<AudioSource>();
            audioSource2.clip = CachManager.GetSound("race.tire_peelout");
            audioSource2.spread = 40;
            audioSource2.minDistance = 40;
            audioSource2.maxDistance = 45;
            audioSource2.loop = true;
            audioSource2.rolloffMode = AudioRolloffMode.Linear;
            audioSource2.volume = 0;
            audioSource2.Play();

            particleColliderData = carPhisyc.car.prefab.particleCollider;
        }

        const int smoothRatioLength = 10;
        /// <summary>
        /// Ring buffer of the last ten per-frame rates of change of ratio, averaged to smooth out
        /// single-frame spikes.
        /// </summary>
        private float[] smoothRatios = new float[smoothRatioLength];
        private float wheelRotation;
        private float time;
        bool stopEmmit;
        int currentSmoothIndex;
        float pastRatio, bangTimeout;

        public virtual void Update()
        {
            // The prefab's particle collider is treated as a box on the ground plane: its local x
            // and y become local x and z. The world right and forward axes, the position (XZ only)
            // and the size are then pushed to both smoke materials.
            var pos = carLocalTransform.TransformPoint(new Vector3(particleColliderData.position.x, 0, particleColliderData.position.y));
            var right = carLocalTransform.transform.right;
            var forward = carLocalTransform.transform.forward;

            var v4 = new Vector4(right.x, right.z, forward.x, forward.z);
            var v41 = new Vector4(pos.x, pos.z, particleColliderData.size.x, particleColliderData.size.y);
            flowMaterial.SetVector("db_boxVectors" ,v4);
            flowMaterial.SetVector("db_boxPosition", v41);

            wheelMaterial.SetVector("db_boxVectors", v4);
            wheelMaterial.SetVector("db_boxPosition", v41);

            holderTransform.position = susp.lastContactPoint;
            holderTransform.rotation = carPhisyc.rotation;

            time += Time.deltaTime;
            bangTimeout += Time.deltaTime;
            // Rate of change of ratio per second; a falling ratio gives a negative value.
            float acceleration = (ratio - pastRatio) / Time.deltaTime;
            pastRatio = ratio;
            smoothRatios[currentSmoothIndex] = acceleration;

            currentSmoothIndex = (currentSmoothIndex + 1) % smoothRatioLength;

            float avgAccelerate = 0;
            for (int i = 0; i < smoothRatioLength; i++)
                avgAccelerate += smoothRatios[i];
            float ratioPow = Mathf.Pow(ratio, 0.3f);
            avgAccelerate /= smoothRatioLength;
            // Negated so that a drop in ratio becomes a positive chance per frame, then scaled by
            // ratio^0.3. Example: an average change of -1 per second at ratio 0.5 gives 0.65 ×
            // 0.81 ≈ 0.53.
            avgAccelerate = -avgAccelerate * 0.65f * ratioPow;

            // The 0.6 timeout keeps bangs at least that far apart even when the chance is high.
            if (UnityEngine.Random.value < avgAccelerate && bangTimeout > 0.6f)
            {
                bangTimeout = 0;
                carPhisyc.car.effectSystem.bangs.Play();
            }

            

            // Skid and peel-out volumes crossfade with currentProgress and together peak at 0.25 ×
            // ratio^0.3. Pitch wobbles between 0.88 and 1.04 at two sine rates.
            audioSource.volume = (1 - currentProgress) * 0.25f * ratioPow;
            audioSource2.volume = currentProgress * 0.25f * ratioPow;

            audioSource.pitch = 0.96f + Mathf.Sin(time * 6) * 0.08f;
            audioSource2.pitch = 0.96f + Mathf.Sin(time * 8) * 0.08f;

            // Ratio below 0.2 produces no smoke, and the excess is clamped to [0, 1]. Example:
            // ratio 0.7 and progress 0.5 give progressValue 0.25, above the 0.05 emission gate.
            float ratioV = ratio - 0.2f;
            if (ratioV < 0) ratioV = 0;
            if (ratioV > 1) ratioV = 1;
            float progressValue = progress * ratioV;

            if (progressValue > 0.05f && !stopEmmit)
            {
                flowEmit += Time.deltaTime;
                wheelEmit += Time.deltaTime;
                wheelRotation += ratio * 720 * Time.deltaTime * (0.5f + 0.5f * Mathf.Sign(time * 3));

                // Time between flow particles shrinks from 0.45 to 0.15 as progressValue grows; at
                // 0.25 the gap is 0.375. flowEmit starts at 1, so the first qualifying frame emits
                // at once, and subtracting the threshold keeps the leftover time.
                float flowThreshold = Mathf.Lerp(0.45f, 0.15f, progressValue);

                if (flowEmit > flowThreshold)
                {
                    flowEmit -= flowThreshold;

                    ParticleSystem.Particle particle = new ParticleSystem.Particle();

                    float startSpeed = 2 + progressValue * 4;
                    // A random grey is blended 60% toward the new pick from the previous colour,
                    // so consecutive puffs change shade gradually.
                    Color32 color = Color32.Lerp(smokeColor_1, smokeColor_2, UnityEngine.Random.value);
                    color = Color32.Lerp(lastColor, color, 0.6f);
                    lastColor = color;

                    particle.lifetime = 4;
                    particle.startLifetime = 4;
                    particle.color = color;
                    particle.size = 0.3f + progressValue * 0.8f;
                    particle.randomSeed = particleSeed++;
                    particle.position = susp.lastContactPoint + new Vector3(0.2f, 0.15f, 0.15f);
                    // Particles drift backward, faster with higher ratio (1 to 4.5), with a random
                    // sideways push of 0.05 to 0.8.
                    particle.velocity = new Vector3(0, 0, -Mathf.Lerp(1, 4.5f, ratio)) + Vector3.right * 
                        UnityEngine.Random.Range(0.05f,0.8f);
                    flowSmoke.Emit(particle);
                }

                // Wheel particles use the emission rate rather than manual Emit, so setting it to
                // 0 in the else branch stops them.
                wheelSmoke.emissionRate = progressValue * 60f;

                wheelTransform.rotation = Quaternion.Euler(wheelRotation, 0, 0);
            }else
            {
                wheelSmoke.emissionRate = 0;
            }
        }

        public void Detach()
        {

            // Stops emission in Update. The updatable object below then emits flow smoke using the
            // particle system's own start size, colour and lifetime set here.
            stopEmmit = true;
            flowSmoke.startSize = 0.7f;
            flowSmoke.startColor = new Color(1, 1, 1, 0.5f);
            flowSmoke.startLifetime = 1.5f;

            audioSource.Stop();
            audioSource2.Stop();

            // The callback keeps the holder on the wheel contact and spins the wheel particles by
            // the suspension's angular velocity. It emits one flow particle each time accumulated
            // dt passes a threshold between 0.5 and 0.1, driven by progress.
            UpdatableObject uObj = new UpdatableObject((float dt) => {
                holderTransform.position = susp.lastContactPoint;
                holderTransform.rotation = carPhisyc.rotation;

                wheelRotation += susp.angularVelocity * 0.3f;
                wheelTransform.rotation = Quaternion.Euler(wheelRotation, 0, 0);

                flowEmit += dt;

                float flowThreshold = Mathf.Lerp(0.5f, 0.1f, progress);

                if (flowEmit > flowThreshold)
                {
                    flowEmit -= flowThreshold;

                    flowSmoke.startSpeed = Mathf.Lerp(1, 4.5f, ratio);
                    flowSmoke.Emit(1);
                }
            },1.3f)
            {
                // On completion the holder is destroyed, ending the remaining particles and the
                // audio sources.
                onComplited = () => {
                    Remove();
                }
            };

            LanteTra.Application.RegisterUpdatableObject(uObj);
        }

        public void Remove()
        {
            // Destroying the holder also destroys both smoke objects, which were parented under
            // it.
            UnityEngine.Object.Destroy(holder);
        }
    }
}
