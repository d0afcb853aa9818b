/*
 * Defines per-car race effects. ApplayToCar attaches an effect by storing the car and race, and
 * Update then ticks it each frame. A temporary effect counts its lifetime down and sets expired.
 * Subclasses either act directly each tick, writing throttle, velocity, engine ratio or body
 * torque, or hook the engine's onProcessing to scale positive torque and unhook in Expire.
 */
using DB.Race;
using LanteTra;
using UnityEngine;

namespace DB.Physic.Car.Modificators {
    public abstract class Modificator {
        protected CarPhysic targetCar;
        protected Race.Race race;

        public Modificator() {
            
        }

        /// <summary>
        /// Set only through SetTemporary. Without it, the base Update never expires the effect.
        /// </summary>
        bool temporary;
        float lifeTime;

        protected bool _expired;
        public bool expired => _expired;

        protected void SetTemporary(float lifeTime){
            this.lifeTime = lifeTime;
            temporary = true;
        }

        public virtual void ApplayToCar(CarPhysic targetCar, Race.Race race) {
            this.targetCar = targetCar;
            this.race = race;
        }

        /// <summary>
        /// Once lifetime reaches zero, Expire runs again on every later call, because the count
        /// keeps falling.
        /// </summary>
        public virtual void Update(float dTime) {
            if(temporary) {
                lifeTime -= dTime;
                if(lifeTime <= 0) {
                    Expire();
                }
            }
        }

        protected virtual void Expire() {
            _expired = true;
        }
    }

    public class DragStartTime : Modificator {
        float startDelay;
        public DragStartTime(float startDelay) {
            this.startDelay = startDelay;
        }

        /// <summary>
        /// Once the delay runs out, expires and requests a forced 0.01 second upshift. The gearbox
        /// ignores the request while a shift is already running.
        /// </summary>
        public override void Update(float dTime) {
            base.Update(dTime);
            startDelay -= dTime;
            if(startDelay <= 0) {
                Expire();
                targetCar.gearBox.ChangeUp(true);
            }
        }
    }

    public class RollonStartTime : Modificator {
        float startDelay;
        public RollonStartTime(float startDelay) {
            this.startDelay = startDelay;
            
        }

        public override void Update(float dTime) {
            base.Update(dTime);

            // Every tick holds forward speed at 10 and throttle at zero. The delay counts only
            // once the race is in progress, and then full throttle is set.
            targetCar.velocity.z = 10f;
            targetCar.control.throttle = 0;

            if(race.state == RaceState.inProgress) {
                startDelay -= dTime;
                if(startDelay <= 0) {
                    Expire();
                    targetCar.control.throttle = 1;
                }
            }
        }


    }

    public class ThrottleTorque : Modificator {
        Vector2 animationTorques;
        public ThrottleTorque() {

        }

        public override void Update(float dTime) {
            base.Update(dTime);
            // Rolls the body about local z in proportion to throttle, reaching 0.2 of animation
            // torque x at full throttle.
            targetCar.ApplayTorqueLocal(new Vector3(0,0, animationTorques.x) * targetCar.engine.throttle * 0.2f);
        }

        public override void ApplayToCar(CarPhysic targetCar, Race.Race race) {
            // Subscribes before base stores race. The handler uses race only later, when the race
            // state changes.
            animationTorques = targetCar.car.animtionTorques;
            race.onStateChanged += RaceStateChabged;
            base.ApplayToCar(targetCar, race);
        }

        /// <summary>
        /// Any change into a state other than the classic start process ends the effect and
        /// unsubscribes.
        /// </summary>
        void RaceStateChabged(RaceState past, RaceState cureent, bool handled) {
            if(cureent != RaceState.classicStartProcess) {
                Expire();
                race.onStateChanged -= RaceStateChabged;
            }
        }
    }

    public class AnimatedTorque : Modificator {
        Vector2 animationTorques;
        public AnimatedTorque() {

        }

        public override void ApplayToCar(CarPhysic targetCar, Race.Race race) {
            base.ApplayToCar(targetCar, race);
            animationTorques = targetCar.car.animtionTorques;
        }

        /// <summary>
        /// Defaults to zero, so no torque is applied until SetTorqueMultiply sets it.
        /// </summary>
        public Vector2 multiplay { get; set; }

        public void SetTorqueMultiply(Vector2 multiplay) {
            this.multiplay = multiplay;
        }

        public override void Update(float dTime) {
            base.Update(dTime);
            // Applies constant local torque on x and z: animation torque y times each multiplier
            // component.
            targetCar.ApplayTorqueLocal(new Vector3(animationTorques.y * multiplay.x, 0, animationTorques.y * multiplay.y));
        }
    }

    public class LaunchControll : Modificator {
        Vector2 animationTorques;

        AudioClip[] clips;

        public LaunchControll() {
            // Nine pop sounds. Random.Range(0, 9) in Update excludes 9, so it picks among all
            // nine.
            clips = new AudioClip[] {
                CachManager.GetSound("race.launch_pop_0"),
                CachManager.GetSound("race.launch_pop_1"),
                CachManager.GetSound("race.launch_pop_2"),
                CachManager.GetSound("race.launch_pop_3"),
                CachManager.GetSound("race.launch_pop_4"),
                CachManager.GetSound("race.launch_pop_5"),
                CachManager.GetSound("race.launch_pop_6"),
                CachManager.GetSound("race.launch_pop_7"),
                CachManager.GetSound("race.launch_pop_8") };
        }

        float startRatios;
        float targetRatios;
        float soundDelay;

        /// <summary>
        /// Captures the ratio at attach time and targets 75% of the engine limit. The next gearbox
        /// switch start ends the effect.
        /// </summary>
        public override void ApplayToCar(CarPhysic targetCar, Race.Race race) {
            animationTorques = targetCar.car.animtionTorques;
            startRatios = targetCar.engine.currentRatio;
            targetRatios = targetCar.engine.maxRatios * 0.75f;

            targetCar.gearBox.onSwitchStart += GearSwitched;

            base.ApplayToCar(targetCar, race);
        }

        void GearSwitched(GearBox obj) {
            Expire();
            targetCar.gearBox.onSwitchStart -= GearSwitched;
        }

        float ratioprogress;
        float vibration;
        float pitchValue;

        public override void Update(float dTime) {
            base.Update(dTime);

            targetCar.control.throttle = 1;
            // The ratio ramp completes in a third of a second. Until then only a steady roll
            // torque of 0.3 times animation x is applied.
            ratioprogress += dTime * 3;

            if(ratioprogress >= 1f) {
                ratioprogress = 1;

                soundDelay -= dTime;

                vibration -= dTime;

                if(soundDelay <= 0) {
                    // Two sums of three randoms multiplied and divided by 9 give a value in 0–1
                    // that averages 0.25. Pops therefore come nearer 0.12 than 0.67 seconds apart.
                    float kx = ((UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value) * (UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value)) / 9f;
                    soundDelay = Mathf.Lerp(0.12f, 0.67f, kx);

                    AudioClip clip = clips[UnityEngine.Random.Range(0, 9)];
                    var volume = UnityEngine.Random.Range(0.95f, 1f);
                    var randPitch = UnityEngine.Random.Range(0.98f, 1.02f);
                    LanteTra.UI.SoundManager.PlayIntarface(clip, volume, false, 0f, randPitch);

                    // Each pop opens a 0.07–0.13 second torque window, with a random pitch of up
                    // to ±0.15 times animation y.
                    vibration = 0.07f + (UnityEngine.Random.value * 0.06f);

                    pitchValue = UnityEngine.Random.Range(-0.15f, 0.15f);
                }

                if(vibration > 0f) {
                    targetCar.ApplayTorqueLocal(new Vector3(animationTorques.y * pitchValue, 0, animationTorques.x * 0.4f));
                }
            } else {
                targetCar.ApplayTorqueLocal(new Vector3(0,0, animationTorques.x * 0.3f));
            }

            // Replaces the engine ratio every tick with the ramp value.
            targetCar.engine.currentRatio = Mathf.Lerp(startRatios, targetRatios, ratioprogress);
        }


    }

    public class EnginePowerup : Modificator {
        protected float powerup;
        /// <summary>
        /// Never made temporary, so the base Update does not expire it.
        /// </summary>
        public EnginePowerup(float powerup) {
            this.powerup = powerup;
            Debug.Log("powerup " + powerup);
        }

        protected override void Expire() {
            base.Expire();

            targetCar.engine.onProcessing -= EngineProcessing;
        }

        public override void ApplayToCar(CarPhysic targetCar, Race.Race race) {
            base.ApplayToCar(targetCar, race);

            this.targetCar.engine.onProcessing += EngineProcessing;
        }

        /// <summary>
        /// Scales only positive torque, leaving engine braking unchanged. For example, 1.2 turns
        /// 100 into 120.
        /// </summary>
        void EngineProcessing(EngineDataStream dataStream) {
            if(dataStream.fullTorque > 0) {
                dataStream.fullTorque *= powerup;
            }
        }
    }

    public class PowerAndGripBonus : Modificator {
        float bonus;
        int gripBonusOffset;

        public PowerAndGripBonus(float bonus, float time) {
            this.bonus = bonus;
            // Expires after time seconds through the base lifetime countdown.
            SetTemporary(time);
        }

        protected override void Expire() {
            base.Expire();

            targetCar.engine.onProcessing -= EngineProcessing;
            targetCar.SetGripBonus(0, gripBonusOffset);
        }

        void EngineProcessing(EngineDataStream dataStream) {
            if(dataStream.fullTorque > 0) {
                dataStream.fullTorque *= bonus;
            }
        }

        public override void ApplayToCar(CarPhysic targetCar, Race.Race race) {
            base.ApplayToCar(targetCar, race);

            this.targetCar.engine.onProcessing += EngineProcessing;

            // Takes a grip slot and sets it to bonus - 1, so 1.1 gives +0.1. Expire writes 0 back
            // to the same slot.
            gripBonusOffset = this.targetCar.GetGripBonusOffset();
            this.targetCar.SetGripBonus(bonus - 1f, gripBonusOffset);
        }
    }

    public class PowerMultyplicator : Modificator {
        /// <summary>
        /// The handler reads this field on every engine tick, so changing it takes effect at once.
        /// </summary>
        public float bonus;
        public PowerMultyplicator(float bonus) {
            this.bonus = bonus;
        }

        protected override void Expire() {
            base.Expire();

            targetCar.engine.onProcessing -= EngineProcessing;
        }

        void EngineProcessing(EngineDataStream dataStream) {
            if(dataStream.fullTorque > 0) {
                dataStream.fullTorque *= bonus;
            }
        }

        public override void ApplayToCar(CarPhysic targetCar, Race.Race race) {
            base.ApplayToCar(targetCar, race);

            this.targetCar.engine.onProcessing += EngineProcessing;
        }
    }
}
