/*
 * Shows burnout smoke and tire sound for one car's driven wheel. A holder object carries a
 * flow-smoke and a wheel-smoke particle system plus optional looping skid and peel-out sounds.
 * Each Update moves the holder to the wheel's last contact point and feeds the shaders a ground
 * box and ground level. It then sets volumes and pitch from ratio and currentProgress, and emits
 * smoke at a rate set by progress and ratio. Detach stops the sound, keeps emitting for 1.3 s and
 * then calls Remove, which destroys the holder and the particle objects parented to it.
 * SetParentTransform scales particle motion to a scaled parent.
 */
using UnityEngine;
using System;
using DB.Physic.Car;
using LanteTra.Tools.Unity;
namespace DB.Cars
{
    public class BurnoutHeating
    {


        //Base
        private GameObject holder;
        private Transform holderTransform;
        private Transform carLocalTransform;
        //Wheel smoke
        private GameObject wheelSmokeGO;
        private Transform wheelTransform;
        //Flow Smoke
        private GameObject flowSmokeGO;
        private ParticleSystem flowSmoke;
        private ParticleSystem wheelSmoke; 
        private ParticleSystem.EmissionModule wheelSmokeEmission;
        private ParticleSystem.MainModule wheelSmokeMain;
        private ParticleSystem.MainModule flowSmokeMain;

        private CarPhysic carPhisyc;

        //Phisic
        public float currentProgress;//progress
        public float progress;
        public float ratio;

        /// <summary>
        /// Chosen by drive type: back and full drive use suspension entry 0 and front drive uses
        /// entry 2. Other drive types leave it null.
        /// </summary>
        private Suspension susp;//reat wheel

        float[] rolClipRanges;
        private AudioSource audioSource;
        private AudioSource audioSource2;
        float masterVolume;

        static Color32 smokeColor_1 = new Color32(255, 255, 255, 255);
        static Color32 smokeColor_2 = new Color32(200, 200, 200, 255);
        /// <summary>
        /// Static, so the smoothed smoke colour carries over between all burnout instances.
        /// </summary>
        static Color32 lastColor = smokeColor_1;

        public BurnoutHeating(CarPhysic physic, DB.Physic.World world, LanteTra.Environment environment, bool silent = false)
        {
            // The car audio volume is read once here; later config changes do not affect this
            // instance.
            masterVolume = Config.audio.cars;

            carPhisyc = physic;
            this.world = world;
            this.environment = environment;
            holder = new GameObject("burnoutHolder");
            holderTransform = holder.transform;
            flowSmokeGO = Resources.Load("misc/burnout") as GameObject;
            // The loaded prefab is replaced by its instance, which is the object later parented
            // and destroyed.
            flowSmokeGO = UnityEngine.Object.Instantiate(flowSmokeGO) as GameObject;

            wheelSmokeGO = (Resources.Load("misc/wheelParticles")) as GameObject;
            wheelSmokeGO = UnityEngine.Object.Instantiate(wheelSmokeGO) as GameObject;
            // Renderer.material gives each burnout its own material copies, so the shader vectors
            // set in Update do not leak to other cars.
            flowMaterial = flowSmokeGO.GetComponent<Renderer>().material;
            wheelMaterial = wheelSmokeGO.GetComponent<Renderer>().material;

            carLocalTransform = carPhisyc.car.partsHolderTransform;


            rolClipRanges = new float[] { 0.2f, 0.85f };


            Transform smokeTransform = flowSmokeGO.transform;
            smokeTransform.parent = holderTransform;
            smokeTransform.localPosition = new Vector3(0, 0, 0.3f);
            smokeTransform.localRotation = Quaternion.Euler(0, 0, 0);

            //Wheel Sm
            smokeTransform = wheelSmokeGO.transform;
            smokeTransform.parent = holderTransform;
            smokeTransform.localPosition = new Vector3(0.08f, 0.38f, 0);
            smokeTransform.localRotation = Quaternion.Euler(0, 180, 0);
            wheelTransform = smokeTransform;

            flowSmoke = flowSmokeGO.GetComponent<ParticleSystem>();
            wheelSmoke = wheelSmokeGO.GetComponent<ParticleSystem>();

            wheelSmokeEmission = wheelSmoke.emission;
            wheelSmokeMain = wheelSmoke.main;

            flowSmokeMain = flowSmoke.main;

            var wheelSmokeR = wheelSmokeGO.GetComponent<ParticleSystemRenderer>();


            switch (carPhisyc.drive.driveType)
            {
                case DriveType.back:
                    susp = carPhisyc.suspensionPhysic[0];
                    break;
                case DriveType.full:
                    susp = carPhisyc.suspensionPhysic[0];
                    break;
                case DriveType.front:
                    susp = carPhisyc.suspensionPhysic[2];
                    break;
            }


            // In silent mode no audio sources exist, and Update and Detach skip the sound when
            // audioSource is null.
            if (!silent)
            {
                audioSource = holder.AddComponent<AudioSource>();
                audioSource.clip = LanteTra.CachManager.GetSound("race.tire_skid");
                audioSource.spread = 40;
                audioSource.minDistance = 40;
                audioSource.maxDistance = 45;
                audioSource.loop = true;
                audioSource.rolloffMode = AudioRolloffMode.Linear;
                audioSource.volume = 0;
                audioSource.Play();

                audioSource2 = holder.AddComponent<AudioSource>();
                audioSource2.clip = LanteTra.CachManager.GetSound("race.tire_peelout");
                audioSource2.spread = 40;
                audioSource2.minDistance = 40;
                audioSource2.maxDistance = 45;
                audioSource2.loop = true;
                audioSource2.rolloffMode = AudioRolloffMode.Linear;
                audioSource2.volume = 0;
                audioSource2.Play();
            }

            // Its position and size describe the ground box sent to both smoke shaders each
            // Update.
            particleColliderData = carPhisyc.car.prefab.particleCollider;

            // Wheel-smoke emission rate as a function of prog, read from a fixed serialized curve.
            wheelSmokeRatio = Common.CurveDeserealize("0.09999999:0:1:2;0.6:70:0:0");

            // x becomes the ground level and y the particle scale on every Update.
            shaderConfig = new Vector4(0, 1, 1, 1);
        }

        public BurnoutHeating(DB.Race.RaceMember member) : this(member.physic, member.race.world, member.race.environment, false)
        {
        }

        float particleScale = 1;
        public void SetParentTransform(Transform parentTransform)
        {
            this.parentTransform = parentTransform;
            holderTransform.parent = parentTransform;
            // The holder's local scale is reset to 1; lossyScale.x is then taken as one uniform
            // factor for the speed limit and forces.
            holderTransform.localScale = new Vector3(1, 1, 1);

            particleScale = parentTransform.lossyScale.x;
            Debug.Log("## Parent scale " + (particleScale));

            var limit = flowSmoke.limitVelocityOverLifetime;

            limit.limit = new ParticleSystem.MinMaxCurve(limit.limit.constant * particleScale);

            var force = flowSmoke.forceOverLifetime;
            force.yMultiplier = particleScale;
            force.yMultiplier = particleScale;
            force.zMultiplier = particleScale;

        }

        float flowEmit = 1;
        float wheelEmit = 1;
        public virtual void Update()
        {
            float dT = world.deltaTime;

            // The collider's 2D position maps to local x/z at height 0 and is scaled. The shaders
            // get the car's right and forward axes in the ground plane plus the box centre and
            // scaled size.
            Vector3 collPosition = carLocalTransform.TransformPoint(new Vector3(particleColliderData.position.x, 0, particleColliderData.position.y) * particleScale);
            Vector3 carRightAxis = carLocalTransform.transform.right;
            Vector3 carForwardAxis = carLocalTransform.transform.forward;
            Vector4 shaderBoxVectors = new Vector4(carRightAxis.x, carRightAxis.z, carForwardAxis.x, carForwardAxis.z);
            Vector4 shaderBoxCenter = new Vector4(collPosition.x, collPosition.z, particleColliderData.size.x * particleScale, particleColliderData.size.y * particleScale);
            float groundLevel = carPhisyc.car.groundLevel;
            shaderConfig.x = groundLevel;
            shaderConfig.y = particleScale;
            flowMaterial.SetVector("db_boxVectors", shaderBoxVectors);
            flowMaterial.SetVector("db_boxPosition", shaderBoxCenter);
            flowMaterial.SetVector("_Config", shaderConfig);
            wheelMaterial.SetVector("db_boxVectors", shaderBoxVectors);
            wheelMaterial.SetVector("db_boxPosition", shaderBoxCenter);
            wheelMaterial.SetVector("_Config", shaderConfig);

            // The holder follows the driven wheel's last contact point, turned by the car's
            // rotation.
            holderTransform.localPosition = susp.lastContactPoint;
            holderTransform.localRotation = carPhisyc.rotation;

            time += dT;
            bangTimeout += dT;

            float phisicRatio = (ratio - pastRatio) / dT;
            pastRatio = ratio;

            // Volume grows as ratio to the power 0.3. For example, ratio 0.5 gives about 0.81
            // times the master volume.
            float masterVolumePw = Mathf.Pow(ratio, 0.3f) * masterVolume;

            if (audioSource != null)
            {
                // Crossfades skid and peel-out by currentProgress, each at most a quarter of the
                // scaled volume. Pitch wobbles between 0.88 and 1.04.
                audioSource.volume = (1 - currentProgress) * 0.25f * masterVolumePw;
                audioSource2.volume = currentProgress * 0.25f * masterVolumePw;
                audioSource.pitch = 0.96f + Mathf.Sin(time * 6) * 0.08f;
                audioSource2.pitch = 0.96f + Mathf.Sin(time * 8) * 0.08f;
            }

            // burnoutAmount is ratio minus 0.2, clamped to 0..1. For example, ratio 0.7 and
            // progress 0.5 give prog 0.25.
            float burnoutAmount = ratio - 0.2f;
            if (burnoutAmount < 0) burnoutAmount = 0;
            if (burnoutAmount > 1) burnoutAmount = 1;

            float prog = progress * burnoutAmount;

            // Below prog 0.05, or after Detach, wheel smoke is switched off and no flow smoke is
            // emitted.
            if (prog > 0.05f && !stopEmmit)
            {
                flowEmit += dT;
                wheelEmit += dT;
                wheelRotation += ratio * 720 * dT * (0.5f + 0.5f * Mathf.Sign(time * 3));
                wheelSmokeEmission.rateOverTime = (ParticleSystem.MinMaxCurve)wheelSmokeRatio.Evaluate(prog);

                // One flow particle is emitted each time the accumulator passes this interval,
                // which falls from 0.45 s at prog 0 to 0.15 s at prog 1. The accumulator starts at
                // 1, so the first active frame emits at once.
                float flowDelta = Mathf.Lerp(0.45f, 0.15f, prog);

                if (flowEmit > flowDelta)
                {
                    flowEmit -= flowDelta;
                    ParticleSystem.EmitParams e = new ParticleSystem.EmitParams();

                    // Without a parent the contact-point position and velocity are used as given.
                    // With a parent they are moved into its space and the velocity is scaled.
                    // Velocity points backwards at 0.65 to 3.10 by ratio, with a random sideways
                    // part.
                    if (parentTransform == null)
                    {
                        e.position = susp.lastContactPoint + new Vector3(0.2f, 0.15f, 0.15f);
                        e.velocity = new Vector3(0, 0, -Mathf.Lerp(0.65f, 3.10f, ratio)) + Vector3.right * UnityEngine.Random.Range(0.05f, 0.8f);
                    }
                    else
                    {
                        e.position = parentTransform.TransformPoint(susp.lastContactPoint + new Vector3(0.2f, 0.15f, 0.15f));
                        e.velocity = parentTransform.TransformDirection(new Vector3(0, 0, -Mathf.Lerp(0.65f, 3.10f, ratio)) + Vector3.right * UnityEngine.Random.Range(0.05f, 0.8f)) * particleScale;
                    }

                    // Size grows from 0.5 to 1.2 with prog.
                    e.startSize = 0.5f + prog * 0.7f;
                    // A random grey is blended 60% toward from the previous colour, so successive
                    // puffs change shade smoothly.
                    Color32 color = Color32.Lerp(smokeColor_1, smokeColor_2, UnityEngine.Random.value);
                    color = Color32.Lerp(lastColor, color, 0.6f);
                    lastColor = color;
                    e.startColor = lastColor;
                    flowSmoke.Emit(e, 1);
                }
                wheelTransform.localRotation = Quaternion.Euler(wheelRotation, 0, 0);
            }
            else
                wheelSmokeEmission.rateOverTime = (ParticleSystem.MinMaxCurve)0;

            // Particles slow down or speed up with the environment's time scale.
            flowSmokeMain.simulationSpeed = environment.timeScale;
            wheelSmokeMain.simulationSpeed = environment.timeScale;

        }

        public void Detach()
        {
            stopEmmit = true;
            flowSmoke.startSize = 0.7f;
            flowSmoke.startColor = new Color(1, 1, 1, 0.5f);
            flowSmoke.startLifetime = 1.5f;

            if (audioSource != null)
            {
                audioSource.Stop();
                audioSource2.Stop();
            }

            var flowSmokeMain = flowSmoke.main;
            // For 1.3 s the holder keeps following the wheel and emitting flow smoke. The interval
            // goes from 0.5 s to 0.1 s by progress and the speed from 1 to 4.5 by ratio. The
            // holder is then removed.
            LanteTra.Application.RegisterUpdatableObject(new LanteTra.UpdatableObject((float dt) =>
            {
                holderTransform.localPosition = susp.lastContactPoint;
                holderTransform.localRotation = carPhisyc.rotation;
                wheelRotation += susp.angularVelocity * 0.3f;
                wheelTransform.localRotation = Quaternion.Euler(wheelRotation, 0, 0);

                flowEmit += dt;
                float flowDelta = Mathf.Lerp(0.5f, 0.1f, progress);

                if (flowEmit > flowDelta)
                {
                    flowEmit -= flowDelta;
                    flowSmokeMain.startSpeed = (ParticleSystem.MinMaxCurve)Mathf.Lerp(1f, 4.5f, ratio);
                    flowSmoke.Emit(1);
                }

            }, 1.3f) { onComplited = () => { Remove(); } }

            );


        }

        public void Remove()
        {

            // Both particle objects were parented to the holder, so destroying it removes them as
            // well.
            UnityEngine.Object.Destroy(holder);

        }


        Material flowMaterial;
        Material wheelMaterial;

        ParticleCollider particleColliderData;

        AnimationCurve wheelSmokeRatio;

        Vector4 shaderConfig;

        DB.Physic.World world;
        LanteTra.Environment environment;

        Transform parentTransform;
        float wheelRotation;
        float time;
        bool stopEmmit;

        float pastRatio;

        float bangTimeout;

    }
}
