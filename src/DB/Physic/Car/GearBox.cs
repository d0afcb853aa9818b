/*
 * Holds the gear ratios and drives shifts over time. ChangeUp and ChangeDown start a shift with a
 * random duration. Update advances the shift, moves the engine ratio along a curve toward the new
 * gear, and then commits the new index, gear ratio and clutch state. Update also grades the engine
 * ratio against the car's optimal ratios into a shifting phase. Index -1 is reverse, 0 is neutral
 * and 1 to gearCount are the forward gears.
 */
using System.Linq;
using LanteTra;
using LanteTra.Tools.Unity;
using UnityEngine;
using DB.Race;
using DB.Cars;

namespace DB.Physic.Car {
	/// <summary>
	/// Full transmission data of car
	/// </summary>
	public class GearBox {
		/// <summary>
		/// Current gear backing field
		/// </summary>
		int _gearIndex;
		public readonly int gearCount;

		/// <summary>
		/// Gear atio, collected from optimization engine
		/// </summary>
		public float[] gears;

		/// <summary>
		/// Current ratio of gear, calculated for RPM\Speed
		/// </summary>
		float _currentGear;

		/// <summary>
		/// Random shifting time from curve, control audio stream length
		/// </summary>
		static AnimationCurve switchCurve_1 = Common.CurveDeserealize("0:1:0:0;0.5151977:-0.1137839:-0.06634551:-0.06634551;1:0:0.2478617:0.2478617");
		/// <summary>
		/// Random curve for timing randomizetor
		/// </summary>
		static AnimationCurve timingCurve = Common.CurveDeserealize("0:1.001577:0.1118283:0.1118283;0.08392907:0.8516247:-4.545154:-4.545154;0.5:0:-0.01752844:-0.01752844");
		float timingRandomThreshold;
		float[] timingWeights;

		/// <summary>
		/// Main bridge gear
		/// </summary>
		float mainGear;

		bool _clutch;

		/// <summary>
		/// Is gearbox switching gear?
		/// </summary>
		bool _switching;
		bool switchingUp;
		public bool switchingComplited;
		float switchProgress;
		float switchTime;

		float switchTimeMin;
		float switchTimeMax;

		ShiftingState _shiftingPhase;
		/// <summary>
		/// Current shifting phase (early, ready, good, best, late)
		/// </summary>
		public ShiftingState shiftingPhase => _shiftingPhase;

		CarPhysic car;
		GearboxSettingsRanges settingsRanges;

		float skillLevel;

		public GearBox(DB.Cars.Car car, GearboxSettings settings) {
			_clutch = false;
			TransmissionParams transmissionParams = car.transmissionParams;

			settingsRanges = new GearboxSettingsRanges(transmissionParams);

			// Has room for six ratios, but only the first gearsCount are filled from settings.
			// gears[n-1] belongs to forward index n.
			gears = new float[6];
			for(int i = 0; i < transmissionParams.gearsCount; i++) {
				gears[i] = settingsRanges[i].GetRatiosBySettings(settings[i]);
			}
			mainGear = settingsRanges.final.GetRatiosBySettings(settings.final);
			gearCount = transmissionParams.gearsCount;
			_gearIndex = 0;

			var timingData = car.transmissionTiming;
			switchTimeMin = timingData.min;
			switchTimeMax = timingData.max;

			this.car = car.physic;

			// Base shift parameters. AddOptimalZoneParams adds to them, and
			// UpdateOptimalRatiosData reads zoneRatios.
			_optimalShiftingData = new OptimalShiftingData();
			_optimalShiftingData.bonusPower = 1.02f;
			_optimalShiftingData.bonusTime = 0.70f;
			_optimalShiftingData.zoneRatios = 320;
			timingWeights = new float[10];
		}

		public event System.Action<GearBox> onSwitchStart;
		public event System.Action<GearBox> onSwitchEnd;

		public event GearTimingProcessing onTimingProcessor;

		public bool clutch => _clutch;

		/// <summary>
		/// Low-level index
		/// </summary>
		public int gearIndex => _gearIndex;

		/// <summary>
		/// Target low-level index (+1 from gearIndex on gear-up, gearindex on no switch, -1 from gearIndex on gear-down)
		/// </summary>
		public int targetGearIndex {
			get {
				if(switching) {
					return switchingUp ? _gearIndex + 1 : _gearIndex - 1;
				}
				return _gearIndex;
			}
		}

		public float gear => _currentGear;
		public bool switching => _switching;

		float switchingStartRatios;
		float switchingEndRetios;

		public void Reset() {
			_gearIndex = 0;
			_currentGear = 0;
			_clutch = false;
			_switching = false;
			UpdateOptimalRatiosData();
		}

		public void SetSkillsLevel(float skillLevel) {
			this.skillLevel += skillLevel;
		}

		/// <summary>
		/// Builds ten weights by evaluating timingCurve at the distance between each tenth and the
		/// accumulated skill level. Their sum bounds the random draw in GetRandomTiming.
		/// </summary>
		public void ApplaySkillLevel() {
			timingRandomThreshold = 0;
			for(int i = 0; i < timingWeights.Length; i++) {
				var ctime = (i * 0.1f) - skillLevel;
				if(ctime < 0) {
					ctime = -ctime;
				}

				var val = timingCurve.Evaluate(ctime);

				timingRandomThreshold += val;
				timingWeights[i] = val;
			}
		}

		/// <summary>
		/// Plays a shift without changing gear. Handlers see index 1 for the random duration plus
		/// 0.1 seconds. onSwitchEnd fires before the old index is restored, so its handlers still
		/// see 1.
		/// </summary>
		public void FakeChange() {
			var oldGear = gearIndex;
			_gearIndex = 1;
			onSwitchStart?.Invoke(this);
			new Timer(GetRandomTiming() + 0.1f, () => {
				onSwitchEnd?.Invoke(this);
				_gearIndex = oldGear;
			}, "Gearbox.Fakeswitch", false, null);
		}

		public void ChangeUp(bool forced = false) {
			if(_switching)
				return;

			if(_gearIndex >= gearCount)
				return;

			if(_gearIndex > 0){
				switchingStartRatios = car.engine.currentRatio;
				// The post-shift ratio is the current ratio times the next ratio over the current
				// one. For example, 600 with ratios 2.0 then 1.5 gives 450. Leaving neutral, the
				// ratio drops to 85%.
				switchingEndRetios = switchingStartRatios * (gears[_gearIndex] / gears[_gearIndex - 1]);
			}else{
				switchingStartRatios = car.engine.currentRatio;
				switchingEndRetios = switchingStartRatios * 0.85f;
			}

			switchingUp = true;

			switchProgress = 0f;
			// A forced shift takes 0.01 seconds instead of a random duration.
			if(!forced)
				switchTime = GetRandomTiming();
			else
				switchTime = 0.01f;
			_switching = true;
			_clutch = false;

			UpdateOptimalRatiosData();

			onSwitchStart?.Invoke(this);
		}

		/// <summary>
		/// Get random value from timing curve
		/// </summary>
		float GetRandomTiming() {
			// Weighted pick: subtract weights until the remainder reaches zero, then place the
			// position inside that tenth by the weight left over. For example, with 0.4 of slot 3
			// left, pos is 0.34. onTimingProcessor may adjust pos by reference. pos 0 yields
			// switchTimeMax and pos 1 yields switchTimeMin.
			var rand = UnityEngine.Random.value * timingRandomThreshold;
			var slice = 1f / timingWeights.Length;

			for(int i = 0; i < timingWeights.Length; i++) {
				rand -= timingWeights[i];
				if(rand <= 0) {
					var a1 = -rand / timingWeights[i];

					var pos = ((i + a1) * slice);
					
					if(onTimingProcessor != null) {
						onTimingProcessor(ref pos);
					}

					return switchTimeMax + ((switchTimeMin - switchTimeMax) * pos);
				}
			}

			return switchTimeMin;
		}

		public void ChangeDown()
		{
			if(_switching)
				return;

			if(gearIndex <= -1)
				return;

			switchingUp = false;

			switchProgress = 0f;
			// Downshifts draw uniformly between the min and max times, not from the skill weights.
			switchTime = UnityEngine.Random.Range(switchTimeMin, switchTimeMax);
			_switching = true;
			_clutch = false;

			UpdateOptimalRatiosData();

			onSwitchStart?.Invoke(this);
		}

		OptimalSwitchingData _optimarRatios;
		public OptimalSwitchingData optimarRatios => _optimarRatios;
		/// <summary>
		/// Refreshes the zones for the shift target. Neutral gets fixed starting zones, and
		/// out-of-range indexes get type nothing with zero zones. For a forward gear, zoneRatios is
		/// converted from RPM and scaled by 0.85 * gears[index-1] / gears[0] + 0.15. First gear
		/// gets the full zone, and a gear with half its ratio gets 57.5%. goodZone is three times
		/// that.
		/// </summary>
		public void UpdateOptimalRatiosData() {
			/**·Get target index*/
			var index = gearIndex;
			if(switching) {
				if(switchingUp) {
					index++;
				}else {
					index--;
				}
			}
			OptimalSwitchingData myData;
			myData = new OptimalSwitchingData();

			/**·Getting starting*/
			if(index == 0) {
				myData.type = ShiftingType.starting;
				myData.optimalRatios = car.optimalRatios[0] * car.engine.maxRatios;
				myData.optimalZone = 28.274334f;
				myData.goodZone = 68.06784f;
			}else
				if(index < 0 || index >= car.optimalRatios.Length) {
				myData.type = ShiftingType.nothing;
				myData.optimalRatios = car.optimalRatios[0] * car.engine.maxRatios;
			}else {
				myData.type = ShiftingType.shifting;
				myData.optimalRatios = car.optimalRatios[index] * car.engine.maxRatios;
				var calc = _optimalShiftingData.zoneRatios;
				var calc2 = calc * Utils.RPMToRatios * ((gears[index - 1] / gears[0] * 0.85f) + 0.15f);

				myData.optimalZone = calc2;
				myData.goodZone = calc2 * 3f;
			}

			_optimarRatios = myData;
		}

		OptimalShiftingData _optimalShiftingData;

		public OptimalShiftingData optimalShiftingData => _optimalShiftingData;
		public void AddOptimalZoneParams(int ratios, float bonus, float time) {
			_optimalShiftingData.zoneRatios += ratios;
			_optimalShiftingData.bonusPower += bonus;
			_optimalShiftingData.bonusTime += time;
		}

		public void Update(float deltaTime) {
			/**·calculate shifting phase*/
			switchingComplited = false;
			// With the clutch engaged, grades the ratio against the optimum for gearIndex. For
			// example, with optimum 500, optimalZone 10 and goodZone 30, a ratio of 440 is early,
			// 460 ready, 485 good, 505 best and 515 late.
			if(_clutch) {
				if(gearIndex >= 0 && gearIndex < gearCount) {
					var ratiosForGear = car.optimalRatios[gearIndex] * car.engine.maxRatios;

					var localRatios = car.engine.currentRatio;

					if (localRatios < ratiosForGear - (_optimarRatios.goodZone * 1.75f)){
						_shiftingPhase = ShiftingState.early;
					}else if (localRatios < ratiosForGear - _optimarRatios.goodZone){
						_shiftingPhase = ShiftingState.ready;
					}else if (localRatios < ratiosForGear - _optimarRatios.optimalZone){
						_shiftingPhase = ShiftingState.good;
					}else if (localRatios < ratiosForGear + _optimarRatios.optimalZone){
						_shiftingPhase = ShiftingState.best;
					}else{
						_shiftingPhase = ShiftingState.late;
					}
				} else {
					_shiftingPhase = ShiftingState.early;
				}
			} else {
				// With the clutch open, only neutral is graded, as a launch: within ±optimalZone
				// is best, within ±goodZone is good, and anything else is early. Other gears keep
				// their last phase.
				if(gearIndex == 0) {
					var ratiosForGear = car.optimalRatios[0] * car.engine.maxRatios;

					var localRatios = car.engine.currentRatio;

					if(localRatios > ratiosForGear - _optimarRatios.optimalZone && localRatios < ratiosForGear + _optimarRatios.optimalZone){
						_shiftingPhase = ShiftingState.best;
					}else if(localRatios > ratiosForGear - _optimarRatios.goodZone && localRatios < ratiosForGear + _optimarRatios.goodZone){
						_shiftingPhase = ShiftingState.good;
					}else{
						_shiftingPhase = ShiftingState.early;
					}
				}
			}

			/**·process switching*/
			if(_switching)
			{
				switchProgress += deltaTime;
				if (switchProgress >= switchTime) {
					if(switchingUp)
						_gearIndex++;
					else
						_gearIndex--;
					
					// Reverse uses first gear's ratio negated, and forward gear n uses gears[n-1],
					// both times the final drive. Neutral has ratio 0 and leaves the clutch open.
					if(_gearIndex == -1) {
						_currentGear = -1 * gears[0] * mainGear;
						_clutch = true;
					} else if(_gearIndex == 0) {                        
						_currentGear = 0;
						_clutch = false;
					} else {
						_currentGear = gears[_gearIndex - 1] * mainGear;
						_clutch = true;
					}
					
					_switching = false;

					switchingComplited = true;

					UpdateOptimalRatiosData();
					
					onSwitchEnd?.Invoke(this);
				}
				// Runs every switching frame, including the committing one. A curve value of 1
				// gives the start ratio and 0 gives the end ratio.
				car.engine.currentRatio = switchingEndRetios + ((switchingStartRatios - switchingEndRetios) * switchCurve_1.Evaluate(switchProgress / switchTime));
			}
		}
	}

	public enum ShiftingType {
		starting,
		nothing,
		shifting
	}

	/// <summary>
	/// Zones around the optimum for the shift target, in engine ratio units.
	/// </summary>
	public struct OptimalSwitchingData {
		public ShiftingType type;
		public float optimalRatios;
		public float optimalZone;
		public float goodZone;
	}

	/// <summary>
	/// zoneRatios is in RPM. The two bonus fields are only stored and adjusted here.
	/// </summary>
	public struct OptimalShiftingData {
		public int zoneRatios;
		public float bonusPower;
		public float bonusTime;
	}
}
