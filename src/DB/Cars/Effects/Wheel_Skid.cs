/*
 * Plays a looping tire-skid sound, fading it in and out as the car's physics reports skid start
 * and end. The event handler only switches the routine state. Update advances the fade each frame
 * and adds a slow sine wobble to volume and pitch. SetVolume is applied on the next Update. Remove
 * unsubscribes from the event and destroys the AudioSource.
 */
using UnityEngine;
using DB.Physic.Car;

namespace DB.Cars.Effects
{
	public class Wheel_Skid
	{
		public Wheel_Skid(Car targetCar, GameObject soundEmmitet)
		{
			this.source = soundEmmitet.AddComponent<AudioSource>();
			this.targetCar = targetCar;

			source.spread = 30;
			source.minDistance = 5;
			source.maxDistance = 25;
			source.loop = true;
			source.volume = 0;
			source.spatialBlend = 1;
			source.priority = 150;

			this.clip_Skid = LanteTra.CachManager.GetSound("race.tire_skid");
			source.clip = clip_Skid;
			source.Stop();

			currentRoutine = Routine.idle;

			targetCar.physic.onSkidChanged += OnSkidChanged;
		}

		private void OnSkidChanged(bool skid)
		{
			if (skid) {
				// Play is called only from idle. During a fade-out the source is still playing, so
				// the fade reverses from the current fadeProgress without restarting the clip.
				if(currentRoutine == Routine.idle) {
					source.Play();
				}

				currentRoutine = Routine.fadeIn;
			} else {
				currentRoutine = Routine.fadeOut;
			}
		}

		enum Routine
		{
			idle,
			loop,
			fadeIn,
			fadeOut,
		}

		Routine currentRoutine;
		AudioSource source;
		AudioClip clip_Skid;
		Car targetCar;
		float fadeProgress;
		const float skidValume = 0.5f;
		float timer;
		float masterValume = 1f;

		public void SetVolume(float volume)
		{
			this.masterValume = volume;
		}

		public void Update()
		{
			timer += Time.deltaTime;
			// Volume wobbles by ±15% and pitch by ±5% at slightly different rates, so the loop
			// sounds less repetitive.
			float varyVolume = 1 + Mathf.Sin(timer * 10) * 0.15f;
			float varyPitch = 1 + Mathf.Sin(timer * 12) * 0.05f;

			switch (currentRoutine) {
				case Routine.fadeIn:
					// The fade-in takes 0.25 s. The fade-out below, at 6 per second, takes about
					// 0.17 s from full.
					fadeProgress += Time.deltaTime * 4f;
					if (fadeProgress >= 1) {
						fadeProgress = 1;
						currentRoutine = Routine.loop;
					}

					// Peak volume is 0.5 × 1.15 × master, about 0.58 at master 1.
					source.volume = fadeProgress * skidValume * varyVolume * masterValume;
					source.pitch = varyPitch;
					break;

				case Routine.loop:
					source.volume = skidValume * varyVolume * masterValume;
					source.pitch = varyPitch;
					break;

				case Routine.fadeOut:
					fadeProgress -= Time.deltaTime * 6f;
					// When the fade ends, playback stops and the state returns to idle, so the
					// next skid event calls Play again.
					if (fadeProgress <= 0) {
						fadeProgress = 0;
						currentRoutine = Routine.idle;
						source.Stop();
					} else {
						source.volume = fadeProgress * skidValume * varyVolume * masterValume;
					}

					source.pitch = varyPitch;
					break;
			}
		}

		public void Remove()
		{
			targetCar.physic.onSkidChanged -= OnSkidChanged;
			UnityEngine.Object.Destroy(source);
		}
	}
}
