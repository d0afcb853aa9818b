/*
 * Models the engine as the car's per-frame torque source. The constructor samples the engine curve
 * into 101-entry full-throttle and resistance tables. Init hooks the gearbox switch events. Update
 * turns the current ratio, throttle, nitro and clutch-lock offset into a torque, passes it through
 * onProcessing so subscribers can scale it, and stores the result as torque. Engine speed is kept
 * in ratio units and converted to RPM through Utils only at the edges. The gearbox and modifiers
 * also write currentRatio, so that field is shared state.
 */
using UnityEngine;
using LanteTra.Tools.Unity;
using DB.Cars;

namespace DB.Physic.Car {
    public class Engine {
        float _maxRatio;

        float _throttle;
        float pastThrottle;
        /// <summary>
        /// Raised with false when the throttle drops sharply or a forward-gear switch starts.
        /// Raised with true when the throttle rises sharply or such a switch ends.
        /// </summary>
        public event System.Action<bool> onThrottling;

        public void ForcedThrottling(bool opening) {
            if(onThrottling != null) {
                onThrottling(opening);
            }
        }

        float _torque;

        float baseClutchTime = 0.5f;
        /// <summary>
        /// Ratio offset left by LockClutch. It is faded out linearly as clutchTime counts down to
        /// zero.
        /// </summary>
        float aditionRatio;
        float clutchTime;

        /// <summary>
        /// Raw engine speed in ratio units. Update writes it, and so do GearBox during a shift and
        /// launch control.
        /// </summary>
        public float currentRatio;

        /// <summary>
        /// Full throttle torque curve
        /// </summary>
        float[] fullThrottleTorque;
        /// <summary>
        /// Resistance curve
        /// </summary>
        float[] resistanceTorque;

        CarPhysic carPhysic;
        GearBox gearbox;

        public readonly float maxTorque;

        EngineDataStream processData;
        public event System.Action<EngineDataStream> onProcessing;

        public readonly DriveRatios driveRatiosData;

        /// <summary>
        /// When nitro is disabled its time is forced to 1. nitroNormalCharge then divides the zero
        /// charge by a nonzero value.
        /// </summary>
        public Engine(DB.Cars.Car car) {
            carPhysic = car.physic;
            driveRatiosData = car.driveRatios;
            nitroData = car.driveNitrous;

            if(nitroData.enabled){
                _nitroCharge = nitroData.time;
            }else{
                nitroData.time = 1f;
            }

            var ecurve = car.GetEngineCurve();

            fullThrottleTorque = new float[101];
            resistanceTorque = new float[101];
            smoothRatios = new float[smoothWindow];
            maxTorque = 0;

            // Samples the curve at 0.00, 0.01 … 1.00 and tracks the peak as maxTorque. Resistance
            // is the same sample negated at 75%, so 200 becomes -150.
            for(int i = 0; i <= 100; i++) {
                var t = ecurve.Evaluate(i * 0.01f);
                if(t > maxTorque)
                    maxTorque = t;
                fullThrottleTorque[i] = t;
                resistanceTorque[i] = -ecurve.Evaluate(i * 0.01f) * 0.75f;
            }

            maxRPM = car.engineCutoffRPM;

            processData = new EngineDataStream();
        }

        /// <summary>
        /// Current engine throttle value
        /// </summary>
        public float throttle {
            get => _throttle;
            // A jump of more than 0.3 between consecutive assignments fires onThrottling. For
            // example, 1.0 to 0.5 fires false, 0.2 to 0.8 fires true, and 1.0 to 0.8 fires
            // nothing.
            set {
                _throttle = value;
                if(pastThrottle != value && pastThrottle - value > 0.3f) {
                    ForcedThrottling(false);
                }

                if(pastThrottle != value && value - pastThrottle> 0.3f) {
                    ForcedThrottling(true);
                }

                pastThrottle = value;
            }
        }

        /// <summary>
        /// Engine max RPM value
        /// </summary>
        public float maxRPM {
            get => _maxRatio * Utils.ratioToRPM;
            set => _maxRatio = value * Utils.RPMToRatios;
        }

        /// <summary>
        /// Engine max ratio value
        /// </summary>
        public float maxRatios {
            get => _maxRatio;
            set => _maxRatio = value;
        }

        /// <summary>
        /// Current engine RPM value
        /// </summary>
        public float currentRPM => (smoothRatio + aditionRatio * (clutchTime / baseClutchTime)) * Utils.ratioToRPM;

        public void CurrectRPM(int rpmCorrection) {
            currentRatio += rpmCorrection * Utils.RPMToRatios;
            if(currentRatio < 100f)
                currentRatio = 10f;
            if(currentRatio > _maxRatio)
                currentRatio = _maxRatio;
            if(float.IsNaN(currentRatio)) {
                currentRatio = _maxRatio;
            }
        }

        /// <summary>
        /// Engine torque in current RPM
        /// </summary>
        public float torque => _torque;

        /// <summary>
        /// Lock clutch on value in time
        /// </summary>
        /// <param name="newRatio">Clutch setting ratio</param>
        /// <param name="time">Time of lock</param>
        public void LockClutch(float newRatio, float time) {
            // Stores the gap to the new ratio. Update and currentRPM add it back, scaled from full
            // to zero as clutchTime runs out, so the change is spread over time seconds.
            aditionRatio = currentRatio - newRatio;
            clutchTime = time;
            baseClutchTime = time;
        }

        public event System.Action<bool> onNitroStatusChange;

        public bool nitroAvailable => nitroData.enabled;
        public bool nitroHandicap => !nitroData.enabled || !nitroUsed;
        public float nitroNormalCharge => _nitroCharge / nitroData.time;
        public bool nitroEnabled { get; private set; }
        float _nitroCharge;
        bool nitroUsed;
        DriveNitrous nitroData;

        /// <summary>
        /// Tyre pressure picks one of two velocity curves, and its magnitude becomes the curve's
        /// weight. Zero pressure leaves resistanceAffect at zero, so Update never evaluates the
        /// curve. Returns this for chaining.
        /// </summary>
        public Engine SetSettings(TirePressureSettings pressureSettings, NitroSettings nitroSettings) {
            if(pressureSettings.pressure > 0) {
                modificationByResistance = Common.CurveDeserealize("15:0:0.001512337:0.001512337;80:0.2:0.004839393:0.004839393");
                resistanceAffect = pressureSettings.pressure;
            }else if(pressureSettings.pressure < 0) {
                modificationByResistance = Common.CurveDeserealize("15:0:-0.002666153:-0.002666153;80:-0.25:-0.00861615:-0.00861615");
                resistanceAffect = -pressureSettings.pressure;
            }else {
                resistanceAffect = 0;
            }

            // Positive expenditure counts fully and negative counts half. For example, 0.2 gives
            // 1.2, so nitro lasts time/1.2 with 1.2 times the torque. -0.4 gives 0.8, so nitro
            // lasts longer with less torque.
            nitroKoef = nitroSettings.expenditure > 0 ? 1 + nitroSettings.expenditure : 1 + (nitroSettings.expenditure * 0.5f);

            if(nitroData.enabled && nitroSettings.expenditure != 0) {
                nitroData.time /= nitroKoef;
                _nitroCharge = nitroData.time;
                nitroData.torque *= nitroKoef;
            }

            return this;
        }

        public void SetNitroCapacityMultiplier(float multiplier) {
            nitroData.time *= multiplier;
            _nitroCharge = nitroData.time;
        }

        public void SetNitroPowerMultipler(float multiplier) {
            nitroData.torque *= multiplier;
        }

        /// <summary>
        /// Starting is refused while already running or when empty. Starting also marks nitro as
        /// used for nitroHandicap.
        /// </summary>
        public void EnableNitro() {
            if(nitroEnabled)
                return;

            if(_nitroCharge <= 0f )
                return;

            nitroUsed = true;
            nitroEnabled = true;

            if(onNitroStatusChange != null) {
                onNitroStatusChange.Invoke(nitroEnabled);
            }
        }

        public void RestoreConsumables() {
            _nitroCharge = nitroData.time;
            nitroUsed = false;
        }

        public void RestoreNitro(float amount) {
            // amount is a fraction of capacity. For example, 0.25 on a 4 second tank adds 1
            // second, capped at full.
            _nitroCharge += nitroData.time * amount;
            if(_nitroCharge > nitroData.time) {
                _nitroCharge = nitroData.time;
            }
        }

        public void DisableNitro() {
            if(!nitroEnabled)
                return;

            nitroEnabled = false;

            if(onNitroStatusChange != null) {
                onNitroStatusChange.Invoke(nitroEnabled);
            }
        }

        public float GetTorqueBySample(int sample) {
            return fullThrottleTorque[sample];
        }

        /// <summary>
        /// Must run before Update, which reads gearbox.clutch.
        /// </summary>
        public void Init() {
            gearbox = carPhysic.gearBox;
            gearbox.onSwitchStart += GearSwitchStarted;
            gearbox.onSwitchEnd += GearSwitchEnd;
        }

        void GearSwitchStarted(GearBox gbx) {
            if(gbx.gearIndex > 0) {
                ForcedThrottling(false);
            }
        }

        void GearSwitchEnd(GearBox gbx) {
            if(gbx.gearIndex > 0) {
                ForcedThrottling(true);
            }
        }

        /// <summary>
        /// Ring buffer of the last seven currentRatio values. It starts as zeros, so smoothRatio
        /// reads low for the first six updates.
        /// </summary>
        private float[] smoothRatios;
        private float smoothRatio;
        const int smoothWindow = 7;
        private int ratioWriteIndex;


        AnimationCurve modificationByResistance;
        float resistanceAffect;
        float nitroKoef;

        private float smoothThrottle = 1f;

        public void Update(float deltaTime) {
            /**·Yniq engine torqueSample*/
            int sample = (int)((currentRatio + aditionRatio * (clutchTime / baseClutchTime)) / 942.48f * 100) ;
            if(sample < 0)
                sample = 0;
            if(sample > 99)
                sample = 99;

            float fullTorque = fullThrottleTorque[sample];
            float resistance = resistanceTorque[sample];

            float localThrottle = throttle;
            float maxRatios = _maxRatio;
            float rammerTime = 10.471975f;

            /**·Yniq nitro enable status*/
            if(nitroData.enabled && nitroEnabled) {
                // Nitro adds torque and drains charge, in seconds, only while the clutch is
                // engaged. Running dry disables it and raises onNitroStatusChange.
                if(carPhysic.gearBox.clutch) {
                    fullTorque += nitroData.torque;

                    _nitroCharge -= deltaTime;

                    if(_nitroCharge <= 0f) {
                        DisableNitro();
                    }
                }
            }


            /**·Korrectyr RPM*/
            if(currentRatio > maxRatios) {
                /**·Nopm limiter*/
                localThrottle *= 1f - ((currentRatio - maxRatios) / rammerTime);
                // Above the limit, throttle was scaled down by the overshoot. An overshoot of
                // 5.236 halves it, and an overshoot of 10.471975 zeroes it. Past that, throttle
                // stays zero and the ratio is pinned at the limit plus that amount.
                if(localThrottle < 0f) {
                    localThrottle = 0f;
                    currentRatio = _maxRatio + rammerTime;
                }
            }else
                if(currentRatio + aditionRatio > maxRatios) {
                // Below the limit, a clutch-lock offset that would carry the sum past it is
                // trimmed so the sum equals the limit. Otherwise the ratio is held at a floor of
                // 60.
                aditionRatio = maxRatios - currentRatio;
            }else {
                if(currentRatio < 60f) {
                    currentRatio = 60f;
                }
            }

            /**·Absolute torque*/
            var abs_torque = resistance + (fullTorque - resistance) * (localThrottle);

            // The torque above interpolates from resistance at zero throttle to full torque at
            // full throttle. For example, full 300, resistance -225 and throttle 0.5 give 37.5.
            // Nitro was added to full first, so it scales with throttle too.
            if(abs_torque < -0.1f) {
                abs_torque = 0.1f;
            }

            /**·Engine torque dynamic changer*/
            if(!gearbox.clutch) {
                // With the clutch open the engine revs freely. smoothThrottle rises for throttle
                // above 0.5 and falls below it, up to 9 per second. The ratio then moves by load
                // or unload per second, blended by smoothThrottle.
                smoothThrottle += ((localThrottle) - (1f - localThrottle)) * deltaTime * 9f;
                if(smoothThrottle < 0) {
                    smoothThrottle = 0;
                }
                if(smoothThrottle > 1) {
                    smoothThrottle = 1;
                }

                currentRatio += (((driveRatiosData.load * smoothThrottle) - (driveRatiosData.unload * (1f - smoothThrottle)))) * deltaTime;
            }

            // Only currentRPM reads the average. The torque lookup uses the unsmoothed ratio.
            smoothRatios[ratioWriteIndex] = currentRatio;
            ratioWriteIndex++;
            if(ratioWriteIndex >= smoothWindow) {
                ratioWriteIndex = 0;
            }
            smoothRatio = 0;
            for(int i = 0; i < smoothWindow; i++) {
                smoothRatio += smoothRatios[i];
            }
            smoothRatio /= smoothWindow;

            if(resistanceAffect != 0) {
                float resKoef = 1f + modificationByResistance.Evaluate(carPhysic.velocity.z) * resistanceAffect;
                abs_torque *= resKoef;
            }

            // Subscribers may rewrite fullTorque. The value left after they return becomes this
            // frame's torque.
            processData.fullTorque = abs_torque;

            onProcessing?.Invoke(processData);

            _torque = processData.fullTorque;
            // Counts the clutch-lock blend down in seconds and stops at zero, so the offset ends
            // fully removed.
            clutchTime -= deltaTime * 1f;
            if(clutchTime < 0f)
                clutchTime = 0f;
        }
    }
}
