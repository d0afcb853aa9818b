/*
 * Plays a one-shot turbo blow-off sound each time the engine reports the throttle closing, and
 * fades it out when the throttle reopens. Update moves a lagged copy of the engine's ratio toward
 * engine.currentRatio / engine.maxRatios at a limited rate. EngineThrottling turns that lagged
 * value into a pressure through a curve plus small noise, then picks one of three pressure-banded
 * clips and sets its volume and pitch. SetValume must receive a non-zero multiplier first, because
 * valumeMul starts at zero and EngineThrottling returns early while it is zero.
 */
using UnityEngine;
using DB.Physic.Car;
using LanteTra.Tools.Unity;

namespace DB.Cars.Effects
{
	public class Blowoff
	{
		protected struct Sample
		{
			public readonly AudioClip clip;
			public readonly Range pressureRange;
			public readonly Range valume;
			public readonly Range pitch;

			public Sample(Range pressureRange, Range valume, Range pitch, AudioClip clip)
			{
				this.clip = clip;
				this.pressureRange = pressureRange;
				this.valume = valume;
				this.pitch = pitch;
			}
		}


		/// <summary>
		/// Lagged fraction of engine ratio to max ratio. Update moves it by at most deltaTime *
		/// inertionInvert per frame, and each blow-off cuts it to a quarter.
		/// </summary>
		protected float currentRatios;
		public readonly CarPhysic carPhysic;
		protected readonly Engine engine;
		protected readonly GearBox gearbox;

		AudioSource source;
		Sample[] samples;
		AnimationCurve pressureCurve;
		float inertionInvert;
		bool fadeOut;
		float valumeMul;

		public Blowoff(Car car, GameObject soundEmmiter)
		{
			carPhysic = car.physic;
			engine = carPhysic.engine;
			gearbox = carPhysic.gearBox;

			BlowoffID blowID = BlowoffID.standart;
			switch (blowID) {
				case BlowoffID.standart:
					// Rate is 1/1.5 per second, so a full 0-to-1 swing of currentRatios takes 1.5
					// seconds.
					this.inertionInvert = (1f / 1.5f);
					pressureCurve = Common.CurveDeserealize("0.3:0:0.4200091:0.4200091; 0.95:1:-0.09860951:-0.09860951");
					samples = new Sample[3] {
						new Sample(new Range(0.3f, 0.87f),new Range(0.5f, 0.9f),new Range(0.95f, 1.05f), LanteTra.CachManager.GetSound("race.blowoff_low")),
						new Sample(new Range(0.7f, 0.87f),new Range(0.78f, 0.9f),new Range(0.95f, 1.05f), LanteTra.CachManager.GetSound("race.blowoff_mid")),
						new Sample(new Range(0.87f, 1f),new Range(0.78f, 0.95f),new Range(0.95f, 1.05f), LanteTra.CachManager.GetSound("race.blowoff_havy")),
					};
					break;
			}

			engine.onThrottling += EngineThrottling;
			source = soundEmmiter.AddComponent<AudioSource>();
			source.spread = 30;
			source.minDistance = 2;
			source.maxDistance = 35;
			source.loop = false;
			source.volume = 1;
			source.spatialBlend = 1;
			source.priority = 150;
		}


		public void SetValume (float valumeMul)
		{
			this.valumeMul = valumeMul;
		}

		void EngineThrottling (bool openned)
		{
			if (valumeMul == 0)
				return;

			if (openned) {
				fadeOut = true;
				return;
			}

			fadeOut = false;
			float r = pressureCurve.Evaluate(currentRatios) + UnityEngine.Random.Range(-0.05f, 0.05f);
			if (r < 0)
				r = 0;

			if (r > 1)
				r = 1;

			// After a blow-off the lagged value restarts low, so a second throttle lift soon after
			// sounds weaker: 0.8 becomes 0.2.
			currentRatios *= 0.25f;

			// samples[0] is the fallback, and a pressure below its min (0.3) plays nothing. The
			// loop takes the first later sample whose range contains r. With r = 0.9 the heavy
			// clip (0.87 to 1) is chosen; with r = 0.5 no later range matches, so the low clip
			// stays.
			Sample finalSample = samples[0];
			if (finalSample.pressureRange.min > r)
				return;

			for (int i = 1; i < samples.Length; i++) {
				Sample sample = samples[i];
				if (sample.pressureRange.min > r)
					continue;

				if (sample.pressureRange.max < r)
					continue;

				finalSample = sample;
				break;
			}

			// Position of r inside the chosen band drives volume and pitch. For r = 0.9 in 0.87 to
			// 1, progress ≈ 0.23 and volume ≈ lerp(0.78, 0.95, 0.23) ≈ 0.82 × valumeMul.
			float progress = (r - finalSample.pressureRange.min) / (finalSample.pressureRange.max - finalSample.pressureRange.min);
			source.clip = finalSample.clip;
			source.volume = valumeMul * Mathf.Lerp(finalSample.valume.min, finalSample.valume.max, progress);
			// Only volume is scaled by the volume multiplier; pitch is not.
			source.pitch = Mathf.Lerp(finalSample.pitch.min, finalSample.pitch.max, progress);
			source.Play();
		}

		public void Update ()
		{
			// The ±0.02 dead zone stops currentRatios from oscillating around the target when it
			// is already close.
			float diff = (engine.currentRatio / engine.maxRatios) - currentRatios;
			float invert = 0;
			if (diff > 0.02f) {
				invert = Time.deltaTime * inertionInvert;
			} else if (diff < -0.02f) {
				invert = -Time.deltaTime * inertionInvert;
			}

			currentRatios += invert;
			if (fadeOut) {
				float volume = source.volume;
				// Volume drops by 5 × valumeMul per second, so a full-volume clip at multiplier 1
				// fades in 0.2 s before Stop.
				volume -= Time.deltaTime * 5f * valumeMul;
				if (volume < 0)
					source.Stop();
				else
					source.volume = volume;
			}
		}
	}
}
