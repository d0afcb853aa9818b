/*
 * Builds the engine sound from looping RPM samples and random burble one-shots. Sound_Engine loads
 * a bundle's JSON config asynchronously and keeps two looping emitters. They play the pair of
 * neighbouring samples around the current RPM and crossfade between them, each pitched by rpm /
 * normRatio and bent by how fast RPM is changing. After the sample config is parsed, a second
 * bundle supplies the clips for Engine_Burble, which fires random short clips at intervals while
 * RPM stays inside its window. Until the first bundle callback runs, Sound_Engine.Update does
 * nothing, and it also stays silent while disabled via Desable/Endable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DB.Physic.Car;
using LanteTra.DataProcess;
using LanteTra.Tools.Unity;
using LanteTra.Common;
using LanteTra.Develop;

namespace DB.Cars.Effects
{
	[Serializable]
	public struct EngineSoundSample : IComparer<EngineSoundSample>
	{
		public AudioClip clip;
		public int minRatio;
		public int normRatio;
		public int maxRatio;
		public float volume;

		/// <summary>
		/// This comparer orders by minRatio, but SetSamples stores the list as given. Update's
		/// sample search expects the list to already ascend by maxRatio.
		/// </summary>
		public int Compare(EngineSoundSample x, EngineSoundSample y)
		{
			return x.minRatio.CompareTo(y.minRatio);
		}

		public void Remove()
		{
			GameObject.Destroy(clip);
		}
	}

	/// <summary>
	/// Plays one random burble clip at a time on its own AudioSource. The next clip is scheduled
	/// after a random delay taken from the frequency curves at the current RPM. Volume, pitch and
	/// delay all come from min/max curve pairs evaluated at RPM.
	/// </summary>
	public class Engine_Burble
	{
		public List<AudioClip> clips;
		public int lowMargin;
		public int hightMargin;
		public AnimationCurve freqMax;
		public AnimationCurve freqMin;
		public AnimationCurve volumeMax;
		public AnimationCurve volumeMin;
		public AnimationCurve pitchMax;
		public AnimationCurve pitchMin;
		/// <summary>
		/// Throttle weight for burble volume: throttleValue = 1 - (1 - throttle) × throttleKoef. At
		/// 0 throttle is ignored. At 1 with throttle 0 the value is 0, so the burble is skipped. At
		/// 0.5 with throttle 0 it is 0.5.
		/// </summary>
		public float throttleKoef = 0;

		AudioSource source;

		public void SetVolume(float currentVolume)
		{
			masterVolume = currentVolume;
		}

		/// <summary>
		/// Init must run before Update, Enable or Disable, because they all use the source it
		/// creates.
		/// </summary>
		public void Init(GameObject holder)
		{
			source = holder.AddComponent<AudioSource>();
			source.spread = 30;
			source.minDistance = 2;
			source.maxDistance = 25;
			source.loop = false;
			source.volume = 0;
		}

		public void Disable()
		{
			source.enabled = false;
		}

		public void Enable()
		{
			source.enabled = true;
		}

		float progress;
		float masterVolume;

		/// <summary>
		/// Outside [lowMargin, hightMargin] the method returns before touching progress, so the
		/// countdown freezes until RPM comes back into range.
		/// </summary>
		public void Update(float rpm, float throttle, float deltaTime)
		{
			if (rpm > hightMargin || rpm < lowMargin)
				return;

			progress -= deltaTime;
			if (progress < 0) {
				float throttleValue = 1 - (1 - throttle) * throttleKoef;

				// The next delay is drawn before the throttle check, so a skipped burble still
				// waits a full interval. With the default curves the delay is 0.8 to 1 second.
				progress = UnityEngine.Random.Range(freqMin.Evaluate(rpm), freqMax.Evaluate(rpm));
				if (throttleValue <= 0)
					return;

				source.clip = clips.GetRandom();
				source.volume = UnityEngine.Random.Range(volumeMin.Evaluate(rpm), volumeMax.Evaluate(rpm)) * throttleValue * masterVolume;
				source.pitch = UnityEngine.Random.Range(pitchMin.Evaluate(rpm), pitchMax.Evaluate(rpm));
				source.Play();
			}
		}
	}

	public class Sound_Engine
	{
		public Sound_Engine(Car car, GameObject sourceObject)
		{
			this.sourceObject = sourceObject;
			targetCar = car;
			// Emitter 0 plays the lower sample and emitter 1 the next higher one. Both stay
			// disabled until Endable.
			engineEmitter = new AudioSource[2];
			engineEmitter[0] = this.sourceObject.AddComponent<AudioSource>();
			engineEmitter[1] = this.sourceObject.AddComponent<AudioSource>();
			engineEmitter[0].enabled = false;
			engineEmitter[1].enabled = false;

			SetSetEngineProperty(engineEmitter[0]);
			SetSetEngineProperty(engineEmitter[1]);

			carPhisic = car.physic;
			engine = carPhisic.engine;
			// Selects the bundle "sound/engine/engine-default" and its asset name in
			// LoadEngineSamples.
			samplesAsset = "default";
			LoadEngineSamples();
		}

		public void Desable()
		{
			engineEmitter[0].enabled = false;
			engineEmitter[1].enabled = false;
			this._enabled = false;

			if (engineBurbles != null) {
				for (int b = 0; b < engineBurbles.Count; b++) {
					engineBurbles[b].Disable();
				}
			}
		}

		public void SwitchToCockpit()
		{

		}

		public void SwitchToBody()
		{

		}

		public void Endable()
		{
			engineEmitter[0].enabled = true;
			engineEmitter[1].enabled = true;
			this._enabled = true;

			if (engineBurbles != null) {
				for (int b = 0; b < engineBurbles.Count; b++) {
					engineBurbles[b].Enable();
				}
			}
		}

		#region fields

		GameObject sourceObject;
		float pastRPM;
		EngineSoundSample highSample;
		EngineSoundSample lowSample;
		AudioSource[] engineEmitter;
		float masterValume = 1;
		/// <summary>
		/// The start value -10 matches no index, so the first Update always counts as a change. It
		/// is not a ±1 step, so both emitter clips are assigned.
		/// </summary>
		int currentSample = -10;
		List<EngineSoundSample> engineSamples;
		List<Engine_Burble> engineBurbles;
		Car targetCar;
		CarPhysic carPhisic;
		Engine engine;
		string samplesAsset;
		/// <summary>
		/// Shared by all instances and built once, on the first SetSetEngineProperty call.
		/// </summary>
		static AnimationCurve spatialBendCurve;
		bool _enabled = false;
		LanteTra.BundleDescriptor soundBundle;
		LanteTra.BundleDescriptor burbleBundle;

		#endregion fields

		/// <summary>
		/// Set up engine your prefs
		/// </summary>
		/// <param name="source"></param>
		void SetSetEngineProperty(AudioSource source)
		{
			if (spatialBendCurve == null) {
				spatialBendCurve = Common.CurveDeserealize("4.030124:0.1986253:0.02765435:0.02765435;17.35539:1.006268:0.1152424:0.1152424");
			}

			source.spread = 25;
			source.minDistance = 5;
			source.maxDistance = 20;
			source.loop = true;
			source.volume = 0;
			source.priority = 160;
			// The spatial blend follows the distance curve, rising to fully 3D (about 1) at around
			// 17 units.
			source.SetCustomCurve(AudioSourceCurveType.SpatialBlend, spatialBendCurve);
		}

		void LoadEngineSamples()
		{
			// On a config parse failure the callback returns before SetSamples, so engineSamples
			// stays null and Update stays silent.
			LanteTra.BundleManager.LoadBundle("sound/engine/engine-" + samplesAsset, "engine-" + samplesAsset, (bundle) => {
				soundBundle = bundle;

				//===> Parce config
				Dictionary<string, object> config = null;
				try {
					var txtConfig = bundle.GetObject<TextAsset>("config");
					config = Json.Parse(txtConfig.text) as Dictionary<string, object>;

				} catch (Exception e) {
					DevTools.Report("EngineSound parce exception: " + e.Message, "Stack:" + e.StackTrace, ReportLevel.warning);
					return;
				}

				#region Main samples
				var rowSamples = config.GetArray("samples");
				var samples = new List<EngineSoundSample>(10);
				for (int i = 0; i < rowSamples.Count; i++) {
					var rowSample = rowSamples[i] as Dictionary<string, object>;
					if (rowSample == null)
						continue;

					var sample = new EngineSoundSample();
					sample.minRatio = rowSample.GetInt("rpmMin");
					sample.maxRatio = rowSample.GetInt("rpmMax");
					sample.normRatio = rowSample.GetInt("rpmNorm");
					sample.volume = rowSample.GetFloat("volume");
					sample.clip = bundle.GetObject<AudioClip>(rowSample.GetString("clip"));
					samples.Add(sample);
				}
				SetSamples(samples);
				#endregion Main samples

				// The burble bundle is requested only after the engine config parsed successfully,
				// and it reads its settings from that same config.
				LanteTra.BundleManager.LoadBundle("sound/engine/burble-default", "burble-default", (burbleB) => {
					burbleBundle = burbleB;
					#region parce burbles
					List<Engine_Burble> burbles = null;

					var rowBurbles = config.GetArray("burbles", 10);
					if (rowBurbles != null && rowBurbles.Count > 0) {
						burbles = new List<Engine_Burble>(1);

						// Only the first burble entry is read, even if the config lists more.
						for (int i = 0; i < 1; i++) { // edit only for one burble
							var rowBurbleData = rowBurbles[i] as Dictionary<string, object>;
							var burble = new Engine_Burble();
							burble.lowMargin = rowBurbleData.GetInt("start");
							burble.hightMargin = rowBurbleData.GetInt("end");
							burble.throttleKoef = rowBurbleData.GetFloat("throttle");

							// Each curve falls back to the given default when the key is absent.
							// The defaults span RPM 0 to 12000.
							burble.freqMax = rowBurbleData.GetCurve("freqMax", "0:1:0:0;12000:1:0:0");
							burble.freqMin = rowBurbleData.GetCurve("freqMin", "0:0.8:0:0;12000:0.8:0:0");
							burble.pitchMax = rowBurbleData.GetCurve("pitchMax", "0:1.1:0:0;12000:1.3:0:0");
							burble.pitchMin = rowBurbleData.GetCurve("pitchMin", "0:0.9:0:0;12000:1.2:0:0");
							burble.volumeMax = rowBurbleData.GetCurve("volMax", "0:1:0:0;12000:1:0:0");
							burble.volumeMin = rowBurbleData.GetCurve("volMin", "0:0.8:0:0;12000:0.8:0:0");

							var rowStamples = rowBurbleData.GetArray("samples");
							if (rowStamples != null) {
								burble.clips = new List<AudioClip>(rowStamples.Count);
								for (int j = 0; j < rowStamples.Count; j++) {
									var rowStample = rowStamples[j] as Dictionary<string, object>;
									burble.clips.Add(burbleB.GetObject<AudioClip>(rowStample.GetString("clip")));
								}
							}
							burbles.Add(burble);
						}

						SetBurbles(burbles);
					}
					#endregion parce burbles

				});
			});
		}

		public void SetSamples(List<EngineSoundSample> samples)
		{
			engineSamples = samples;

		}

		/// <summary>
		/// Gives each burble its own AudioSource on the shared object and applies the current
		/// master volume. It also disables the burble if the sound is currently off, so Endable
		/// later turns it back on.
		/// </summary>
		public void SetBurbles(List<Engine_Burble> burbles)
		{
			engineBurbles = burbles;
			foreach (var burble in engineBurbles) {
				burble.Init(sourceObject);
				burble.SetVolume(masterValume);
				if (!_enabled)
					burble.Disable();
			}
		}

		public void SetVolume(float volume)
		{
			masterValume = volume;
			if (engineBurbles != null) {
				foreach (var burble in engineBurbles) {
					burble.SetVolume(masterValume);
				}
			}
		}

		public void Update()
		{
			if (engineSamples == null)
				return;

			if (!_enabled)
				return;

			float delta = Time.deltaTime;
			float currentRpm = engine.currentRPM;
			float currRpmDelta = (currentRpm - pastRPM);
			// Pitch bend from RPM rate: rpm/s divided by 3000, added to 1. A rise of 10 RPM in a
			// 1/60 s frame is 600 rpm/s, giving 1.2, the upper clamp. Falling RPM is clamped at
			// 0.83.
			float pitchMultipler = 1 + ((currRpmDelta / delta) / 3000);
			pastRPM = currentRpm;

			if (pitchMultipler > 1.2f) {
				pitchMultipler = 1.2f;
			}
			if (pitchMultipler < 0.83f) {
				pitchMultipler = 0.83f;
			}

			float throttleValue = carPhisic.control.throttle;
			// Throttle 0 to 1 maps to a loudness factor of 0.8 to 1.2.
			float throttleMutipler = 0.8f + throttleValue * 0.4f;

			// Find current sample
			int selSample = 0;
			// Takes the first sample whose maxRatio is above the current RPM. If none qualifies,
			// selSample stays 0.
			for (int i = 0; i < engineSamples.Count; i++) {
				if (engineSamples[i].maxRatio > currentRpm) {
					selSample = i;
					break;
				}
			}

			// A one-step move keeps the emitter that already plays the shared sample. Moving down,
			// emitter 0 held the old low sample, which is now the high one. So the emitters swap
			// and only emitter 0 gets a new clip (changed = 1). Moving up mirrors this (changed =
			// 2). Any larger jump sets both clips (changed = 3).
			if (selSample != currentSample) {
				int velomult = selSample - currentSample;
				int changed = 3;

				if (velomult == -1) {
					var temp = engineEmitter[0];
					engineEmitter[0] = engineEmitter[1];
					engineEmitter[1] = temp;
					changed = 1;
				} else if (velomult == 1) {
					var temp = engineEmitter[0];
					engineEmitter[0] = engineEmitter[1];
					engineEmitter[1] = temp;
					changed = 2;
				}

				this.currentSample = selSample;
				lowSample = engineSamples[currentSample];
				highSample = currentSample < engineSamples.Count - 1 ? engineSamples[currentSample + 1] : lowSample;
				if ((changed & 1) != 0) {
					engineEmitter[0].clip = lowSample.clip;
				}
				if ((changed & 2) != 0) {
					engineEmitter[1].clip = highSample.clip;
				}

				// After a change, any emitter that is not playing is started. One that is already
				// running is left alone, so it is not restarted.
				if (!engineEmitter[0].isPlaying)
					engineEmitter[0].Play();

				if (!engineEmitter[1].isPlaying)
					engineEmitter[1].Play();
			}

			if (currentSample < engineSamples.Count - 1) {
				// The crossfade band runs from the higher sample's minRatio up to the lower
				// sample's maxRatio. Example: high min 3000, low max 4000, rpm 3500 gives part
				// 0.5. Both volumes then become sqrt(0.5) × throttle factor + 0.01.
				float lowSampleStartValue = highSample.minRatio; //0% volume for first sample
				float lowSampleEndValue = lowSample.maxRatio; //100% volume for first sample

				if (lowSampleStartValue < currentRpm) {
					float emmiterVolumePart = (currentRpm - lowSampleStartValue) / (lowSampleEndValue - lowSampleStartValue);

					// The cap keeps the lower emitter faintly audible at the band's top edge.
					if (emmiterVolumePart > 0.999f)
						emmiterVolumePart = 0.999f;

					// When the band has zero width, the division yields NaN or infinity. A fixed
					// 0.3 split is used instead.
					if (float.IsNaN(emmiterVolumePart) || float.IsInfinity(emmiterVolumePart))
						emmiterVolumePart = 0.3f;

					{   //left emitter
						float volumeValue = (Mathf.Sqrt(1 - emmiterVolumePart)) * throttleMutipler + 0.01f;
						// Pitch scales with RPM relative to the sample's recording RPM. For
						// example, 3500 / 3000 ≈ 1.17, times the rate bend.
						float pitchValue = currentRpm / lowSample.normRatio * pitchMultipler;

						if (float.IsNaN(emmiterVolumePart) || float.IsInfinity(emmiterVolumePart))
							emmiterVolumePart = 0.3f;

						engineEmitter[0].volume = lowSample.volume * volumeValue * masterValume;
						engineEmitter[0].pitch = pitchValue;
					}
					{  //right emitter
						float pitchvalue = currentRpm / highSample.normRatio * pitchMultipler;
						if (float.IsNaN(pitchvalue) || float.IsInfinity(pitchvalue)) {
							pitchvalue = 1;
						}

						float volumeValue = (Mathf.Sqrt(emmiterVolumePart)) * throttleMutipler + 0.01f;
						engineEmitter[1].volume = highSample.volume * volumeValue * masterValume;
						engineEmitter[1].pitch = pitchvalue;
					}
				} else {
					// Below the crossfade band only the lower sample is heard. The high emitter
					// drops to 0.1% volume and keeps its last pitch.
					float pitchvalue = currentRpm / lowSample.normRatio * pitchMultipler;
					if (float.IsNaN(pitchvalue) || float.IsInfinity(pitchvalue)) {
						pitchvalue = 1;
					}

					engineEmitter[0].volume = lowSample.volume * throttleMutipler * masterValume;
					engineEmitter[0].pitch = pitchvalue;
					engineEmitter[1].volume = lowSample.volume * throttleMutipler * masterValume * 0.001f;
				}
			} else {
				// At the topmost sample both low and high refer to the same sample. Emitter 1 is
				// held at 1% volume.
				float pitchvalue = currentRpm / lowSample.normRatio * pitchMultipler;
				if (float.IsNaN(pitchvalue) || float.IsInfinity(pitchvalue))
					pitchvalue = 1;

				engineEmitter[0].volume = lowSample.volume * throttleMutipler * masterValume;
				engineEmitter[0].pitch = pitchvalue;
				engineEmitter[1].volume = lowSample.volume * throttleMutipler * masterValume * 0.01f;
			}

			// Update burble sourceObject
			if (engineBurbles != null) {
				for (int i = 0; i < engineBurbles.Count; i++) {
					// Burbles receive the raw throttle and this frame's delta, and apply their own
					// throttleKoef weighting.
					engineBurbles[i].Update(currentRpm, throttleValue, delta);
				}
			}
		}

		public void Remove()
		{
			// Releases the bundles loaded by LoadEngineSamples. Either may still be null if its
			// load callback has not run.
			if (burbleBundle != null)
				LanteTra.BundleManager.UnloadBundle(burbleBundle);

			if (soundBundle != null)
				LanteTra.BundleManager.UnloadBundle(soundBundle);
		}
	}
}
