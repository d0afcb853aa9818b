/*
 * Builds four suspensions, an engine, a gearbox and a drive from a car's parameters on top of the
 * rigid Body simulation, and steps them each tick. Update runs modificators, engine and gearbox,
 * and hands engine torque times gear to the drive, which splits it across wheels.
 * CalculateSuspension then applies steering, drag and side forces and updates the wheels, and the
 * drive feeds wheel speed back to the engine. Suspension indices 0 and 1 form the back axle and 2
 * and 3 the front. OnUpdate, installed as onUpdate, reports skid changes and copies position and
 * rotation to the car model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DB.Race;
using DB.Cars;
using DB.Physic.Car.Modificators;

namespace DB.Physic.Car
{
    public class CarPhysic : Body
    {
        public Suspension[] suspensionPhysic;

        private float baseLength;
        private float baseWidth;

        public readonly Cars.Car car;

        public Engine engine;
        public GearBox gearBox;
        public Drive drive;
        public ControlState control;
        public float[] optimalRatios;

        public List<Modificator> modificators;

        public WheelieBar wheelieBarPhysic;

        public event Action<bool> onSkidChanged;

        private CarSettings currentSettings;
        private Race.Race race;


        /// <summary>
        /// Six grip bonus slots handed out by GetGripBonusOffset; their sum becomes every wheel's
        /// grip bonus.
        /// </summary>
        float[] gripBonusCollection = new float[6];
        int currentGripBonusOffset = 0;


        private bool skidInProgress = false;

        public CarPhysic(Cars.Car car, World world) : base(world)
        {
            // initialize variables
            this.car = car;
            suspensionPhysic = new Suspension[4];
            // mass and size must be set before UpdateTensor reads them.
            mass = car.bodyMass;
            size = new Vector3(1.45f, 1.39f, 4.08f);
            UpdateTensor();

            // get params
            AxisParam backAxis = car.backAxis;
            AxisParam forwardAxis = car.forwardAxis;
            SuspensionParams backSuspension = car.backSuspension;
            SuspensionParams forwardSuspension = car.forwardSuspension;
            WheelParams backWheel = car.backWheel;
            WheelParams forwardWheel = car.frontWheel;
            Vector3 center = car.bodyMassCenter;
            currentSettings = car.currentSettings;
            TirePressureSettings pressureSettings = currentSettings.pressure;
            NitroSettings nitroSettings = currentSettings.nitro;
            GearboxSettings gearboxSettings = currentSettings.gearbox;



            // Indices below 2 take the back axis, suspension and wheel, and odd indices mirror the
            // width. The mount point uses axis.basePoint.y and axis.basePoint.x, relative to the
            // mass centre, as height and length.
            for (int i = 0; i < 4; ++i)
            {
                // choose right axis & suspension & wheel
                AxisParam axis = i < 2 ? backAxis : forwardAxis;
                SuspensionParams suspension = i < 2 ? backSuspension : forwardSuspension;
                WheelParams wheel = i < 2 ? backWheel : forwardWheel;

                // create suspension
                Suspension newSuspensionPhysic = new Suspension(this, i, pressureSettings);

                // position by current axis & suspension
                newSuspensionPhysic.SetSuspensionParams
                (
                    suspension.fixedHeight,
                    suspension.stroke,
                    suspension.stiffness,
                    suspension.damping,
                    new Vector3
                    (
                        i % 2 == 0 ? axis.width : -axis.width,
                        axis.basePoint.y - center.y,
                        axis.basePoint.x - center.z
                    )
                );

                // position by current wheel
                newSuspensionPhysic.SetWheelParams
                (
                    wheel.radius,
                    wheel.tyreHeight,
                    wheel.width,
                    wheel.pressure
                );

                // add suspension to car
                suspensionPhysic[i] = newSuspensionPhysic;
            }

            // settings steering
            baseLength = 4f;
            baseWidth = 1.5f;

            // onUpdate is assigned before car.ConnectPhysic receives this body.
            onUpdate = OnUpdate;
            car.ConnectPhysic(this);

            // init engine
            engine = new Engine(car).SetSettings(pressureSettings, nitroSettings);

            // init gearbox
            gearBox = new GearBox(car, gearboxSettings);

            // init drive
            float motorTorque = engine.maxTorque;
            DriveRatios ratios = engine.driveRatiosData;
            // motorTorque becomes the share of max torque per driven wheel: half for two driven
            // wheels, a quarter for four. A drive type outside these cases leaves drive null.
            switch (this.car.driveType)
            {
                case DriveType.back:
                    drive = new Drive_Back(this);
                    motorTorque *= 0.5f;
                    break;
                case DriveType.full:
                    drive = new Drive_Full(this);
                    motorTorque *= 0.25f;
                    break;
                case DriveType.front:
                    drive = new Drive_Front(this);
                    motorTorque *= 0.5f;
                    break;
            }

            // reset
            control = new ControlState();
            engine.Init();
            this.world.AddCar(this);
            position.y = 0.6f;



            // CalculateOptimalRatio replaces this with one entry per gear.
            optimalRatios = new float[10];
            modificators = new List<Modificator>(10);

            // Example: a load of 50 with max torque 400 on back drive (200 per wheel) gives 50 /
            // 200 × 8 = 2.
            float torqueToAccelerationCoeffecient = ratios.load / motorTorque * 8f;

            for (int i = 0; i < 4; ++i)
            {
                suspensionPhysic[i].SetDriveMoment(torqueToAccelerationCoeffecient);
            }

            if (car.wheelieBarAvailable)
            {
                wheelieBarPhysic = new WheelieBar(this);
            }
        }

        public void SetRace(Race.Race race)
        {
            this.race = race;
        }

        public void PrepareToRace()
        {
            gearBox.ApplaySkillLevel();
        }

        public void RestoreConsumables()
        {
            engine.RestoreConsumables();
        }

        public void SetDriverSkills(float skills)
        {
            gearBox.SetSkillsLevel(skills);
            gearBox.AddOptimalZoneParams(0, 0.14f *skills, 0.3f * skills);
        }

        public int GetGripBonusOffset()
        {
            // The increment comes before the return, so the first offset is 1 and the seventh call
            // wraps back onto slot 1, overwriting it.
            currentGripBonusOffset++;
            currentGripBonusOffset = currentGripBonusOffset % gripBonusCollection.Length;
            return currentGripBonusOffset;
        }

        public void SetGripBonus(float gripBonus, int offset)
        {
            // Example: slots 1 and 2 holding 0.1 and 0.05, with the rest zero, give every wheel a
            // bonus of 0.15.
            gripBonusCollection[offset] = gripBonus;
            float resultBonus = 0;

            foreach(float bonus in gripBonusCollection)
            {
                resultBonus += bonus;
            }

            for (int i = 0; i < 4; ++i)
            {
                suspensionPhysic[i].SetGripBonus(resultBonus);
            }
        }

        public void SetHeatingProgress(float progress)
        {
            TirePressureSettings data = currentSettings.pressure;
            // Grip is wheelsGrip × (1 − 0.16 × pressure) + 0.1 × progress: wheelsGrip 1, pressure
            // 0.5 and progress 1 give 0.92 + 0.1 = 1.02.
            float gripBonus = 1.0f - data.pressure * 0.16f;
            float resultGrip = car.wheelsGrip * gripBonus + progress * 0.1f;

            for (int i = 0; i < 4; ++i)
            {
                suspensionPhysic[i].SetGripCoeffecient(resultGrip);
            }
        }

        public void SetNeutralSuspension()
        {
            Vector3 cachedPosition = position;
            float baseHeight = 0f;
            for (int i = 0; i < suspensionPhysic.Length; ++i)
            {
                Suspension susp = suspensionPhysic[i];
                // Per wheel: minimal height plus 70% of stroke plus disk radius and tire height,
                // minus the mount's y. position.y takes the largest, or 0 if none is positive.
                float suspBaseHeight = susp.suspMiminalHeihgt + susp.suspStroke * 0.7f + susp.whlDiskRadius + susp.whlTireHeight - susp.basePoint.y;
                if (suspBaseHeight > baseHeight)
                {
                    baseHeight = suspBaseHeight;
                }
            }
            position.y = baseHeight;
        }

        #region Prewarm
        /// <summary>
        /// Settles the car in place. Each iteration zeroes wheel spin, horizontal velocity and yaw
        /// rate, so only vertical motion, pitch and roll evolve, and x and z are restored
        /// afterwards. world.timeStep is left at 0.01.
        /// </summary>
        public void Prewarm(int iteration = 150) {
            velocity = Vector3.zero;
            world.timeStep = 0.01f;
            Vector3 cachedPosition = position;
            control.throttle = 0;

            SetNeutralSuspension();

            for (int i = 0; i < iteration; ++i)
            {
                for (int j = 0; j < suspensionPhysic.Length; ++j)
                {
                    suspensionPhysic[j].angularVelocity = 0;
                }
                ApplayAcceleration(World.gravity);
                // ignoreDump is true only for the first three iterations.
                CalculateSuspension(i < 3);
                velocity.z = 0;
                velocity.x = 0;
                angularVelocity.y = 0;
                IntegratePhysic();
            }

            for (int j = 0; j < suspensionPhysic.Length; ++j)
            {
                suspensionPhysic[j].angularVelocity = 0;
            }
            position.x = cachedPosition.x;
            position.z = cachedPosition.z;
            velocity.z = 0;
            velocity.x = 0;
        }
        #endregion

        #region modifactors
        public T GetModificator<T>() where T : Modificator
        {
            // Uses is, so a subclass of T also matches; the first match in insertion order is
            // returned.
            foreach (Modificator modif in modificators)
            {
                if (modif is T) return modif as T;
            }
            return null;
        }

        public void AddModificator(Modificator modificator)
        {
            // The modificator is applied to the car before it is stored; race is null until
            // SetRace has been called.
            modificator.ApplayToCar(this, race);
            modificators.Add(modificator);
        }
        #endregion

        public void CalculateOptimalRatio()
        {
            optimalRatios = new float[gearBox.gearCount];
                     
            // For each gear after the first, takes the lowest sample from 15 to 100 at which
            // torque × sample at the sample scaled by gears[i]/gears[i−1] is at least that at the
            // sample itself, or 100 if none is. Example: with ratio 0.7, sample 85 is compared
            // with sample (int)(59.5 + 0.5) = 60.
            for (int i = 1; i < optimalRatios.Length; ++i)
            {
                float ratio = gearBox.gears[i] / gearBox.gears[i - 1];
                for (int percent = 15; percent <= 100; ++percent)
                {
                    int sampleRatioTo = (int)(percent * ratio + 0.5f);
                    float cachedPowerFrom = engine.GetTorqueBySample(percent) * percent;
                    float cachedPowerTo = engine.GetTorqueBySample(sampleRatioTo) * sampleRatioTo;
                    if (cachedPowerTo >= cachedPowerFrom || percent == 100)
                    {
                        optimalRatios[i] = percent / 100f;
                        break;
                    }
                }
            }

            float maxPower = 0f;
            int maxPowerSample = 0;
            for (int percent = 15; percent < 100; ++percent)
            {
                float power = engine.GetTorqueBySample(percent) * percent;
                if (power > maxPower)
                {
                    maxPower = power;
                    maxPowerSample = percent;
                }
            }

            // Slot 0 holds the sample from 15 to 99 with the highest torque × sample, as a
            // fraction of 100.
            optimalRatios[0] = maxPowerSample / 100f;

            gearBox.UpdateOptimalRatiosData();
        }
        

        public void LockWheelsRotation(bool locked)
        {
            suspensionPhysic[0].blockAngularVelocity = locked;
            suspensionPhysic[1].blockAngularVelocity = locked;
            suspensionPhysic[2].blockAngularVelocity = locked;
            suspensionPhysic[3].blockAngularVelocity = locked;
        }

        #region Update

        public void SynchModel()
        {
            car.SetPosition(position);
            car.SetRotation(rotation);
        }

        private void OnUpdate()
        {
            Cars.Animator.Animator animator = car.animator;
            if(animator != null)
            {
                animator.Update(world.deltaTime);
            }
            
            // onSkidChanged fires only when the any-wheel skid state flips, not every tick.
            bool skidStarted = suspensionPhysic[0].isSkiding || suspensionPhysic[1].isSkiding || suspensionPhysic[2].isSkiding || suspensionPhysic[3].isSkiding;
            if(skidInProgress != skidStarted)
            {
                skidInProgress = skidStarted;
                if(onSkidChanged != null)
                {
                    onSkidChanged(skidInProgress);
                }
            }

            for(int i = 0; i < suspensionPhysic.Length; ++i)
            {
                // Cleared each tick, so a skid counts only if isSkiding is set true again before
                // the next OnUpdate.
                suspensionPhysic[i].isSkiding = false;
            }

            car.SetPosition(position);
            car.SetRotation(rotation);
            car.Update();
        }
        
        public void SinchronizeModel()
        {
            car.SetPosition(position);
            car.SetRotation(rotation);
        }

        public void Update()
        {

            if (modificators != null)
            {
                // Removing at i and stepping i back keeps the following modificator from being
                // skipped.
                for (int i = 0; i < modificators.Count; ++i)
                {
                    Modificator currentModificator = modificators[i];
                    currentModificator.Update(world.timeStep);
                    if (currentModificator.expired)
                    {
                        modificators.RemoveAt(i);
                        i--;
                    }
                }
            }

            engine.throttle = control.throttle;
            engine.Update(world.timeStep);
            gearBox.Update(world.timeStep);
            // Order matters: drive torque uses this tick's engine torque and gear, and
            // RatioCalculation reads wheel speeds after CalculateSuspension has updated them.
            drive.motorTorque = engine.torque * gearBox.gear;
            drive.TorqueDistribution();
            CalculateSuspension();
            drive.RatioCalculation();
        }

        public void CalculateSuspension(bool ignoreDump = false)
        {
            float steer = control.steerAngle;

            // steering
            if (steer != 0)
            {
                float steerAngle = steer;
                if (steerAngle < 0) steerAngle = -steerAngle;

                // Ackermann geometry, with 1.5707963 as π/2. Turning radius R = baseLength·tan(π/2
                // − δ), and the other front wheel gets π/2 − atan((R + baseWidth)/baseLength). For
                // δ = 0.3, R ≈ 12.93 and the second angle ≈ 0.271, smaller than δ.
                float angleAsRadO = (1.5707963f - steerAngle);// outter
                float roundLenght = baseLength * Mathf.Tan(angleAsRadO);
                float angleInnerRad = Mathf.Atan((roundLenght + baseWidth) / baseLength);
                float angleOutRad = 1.5707963f - angleInnerRad;


                // Positive steer gives wheel 2 δ and wheel 3 the smaller angle; negative steer
                // mirrors this with negated angles.
                if (steer > 0)
                {
                    suspensionPhysic[2].steer = steerAngle;
                    suspensionPhysic[3].steer = angleOutRad;
                }
                else
                {
                    suspensionPhysic[3].steer = -steerAngle;
                    suspensionPhysic[2].steer = -angleOutRad;
                }
            }
            else
            {
                // Zero steer also avoids the tangent of π/2 above.
                suspensionPhysic[2].steer = suspensionPhysic[3].steer = 0;
            }


            // dynamic centrifuge force
            float veloMagn = velocity.magnitude;
            // Both scale with speed over 20: at speed 10 each is 0.5; from 20 on, maxSlow is 0 and
            // centrifugeCoef is 1.
            float maxSlow = 1f - veloMagn / 20f;
            if(maxSlow < 0)
            {
                maxSlow = 0;
            }

            float centrifugeCoef = veloMagn / 20f;
            if(centrifugeCoef > 1)
            {
                centrifugeCoef = 1;
            }

            angularVelocity.y += (-steer) * 0.07f * centrifugeCoef;
            // This drag grows with the square of world velocity.z and always points backwards,
            // whatever the sign of velocity.z.
            ApplayForce(forward * -(velocity.z * velocity.z * 0.6f));
            angularVelocity.y += (-angularVelocity.y * 0.05f) * centrifugeCoef;

            float forwarMaqn = mass * 10f * 0.8f * centrifugeCoef;
            float velocityRight = Vector3.Dot(velocity, right);
            // Side force is mass × 8 × centrifugeCoef times sideways speed over 0.2, clamped to
            // ±2. Example: mass 1000, coefficient 1 and sideways speed 0.1 give 8000 × 0.5 = 4000
            // against right.
            float maxSlideSlow = velocityRight / 0.2f;
            if (maxSlideSlow > 2) maxSlideSlow = 2;
            if (maxSlideSlow < -2) maxSlideSlow = -2;

            forwarMaqn *= maxSlideSlow;
            ApplayForce(right * -forwarMaqn);

            // Every wheel receives maxSlow as sizeModif before the wheels update.
            suspensionPhysic[0].sizeModif = suspensionPhysic[1].sizeModif = suspensionPhysic[2].sizeModif = suspensionPhysic[3].sizeModif = maxSlow;
            for (int i = 0; i < suspensionPhysic.Length; ++i)
            {
                suspensionPhysic[i].Update(world.timeStep, ignoreDump);
            }

            if(wheelieBarPhysic != null)
            {
                wheelieBarPhysic.Update(world.timeStep);
            }
        }

        #endregion

        #region other public
        public void Reset()
        {
            position = Vector2.zero;
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
            rotation = Quaternion.identity;
            // rotationInv is set here because IntegratePhysic refreshes it only while angular
            // velocity is non-zero; up, right and forward keep their previous values until then.
            rotationInv = Quaternion.Inverse(rotation);
            gearBox.Reset();
            engine.DisableNitro();
        }

        public void Remove()
        {
            world.RemoveCar(this);
        }
        #endregion
    }
}
