/*
 * Drives the nitro flame effects, their shared light material and the nitro sounds from the
 * engine's nitro status event. A true status calls Play, which shows every registered flame and
 * plays the on-sound. Over 0.2 s the light fades in, then it switches to a flickering loop. A
 * false status stops the particles and plays the off-sound, and after a 0.2 s light fade Stop
 * hides the flames. RegisterEmitter must be called at least once before Update has any effect,
 * because it creates the light material that Update animates.
 */
using System.Collections.Generic;
using UnityEngine;
using DB.Physic.Car;
using LanteTra.Tools;

namespace DB.Cars.Effects
{
	public class Engine_Nitro
	{
		enum Routine
		{
			idle,
			flame,
			fadeIn,
			fadeOut,
		}

		/// <summary>
		/// True from Play until Stop. During the fade-out after the event turns nitro off, it stays
		/// true.
		/// </summary>
		public bool isEnabled { get; private set; }

		Routine currentRoutine;
		AudioSource source;
		float routineProgress;
		List<ParticleSystem> emitters;
		List<GameObject> emittersGO;
		GameObject effectPrefab;
		AudioClip clip_On;
		AudioClip clip_Off;
		AudioClip clip_Loop;
		float groundLevel;
		Material lightMaterial;
		Color lightColor;
		float masterValume = 1;

		public Engine_Nitro(Car targetCar, GameObject soundEmmitet)
		{
			this.source = soundEmmitet.AddComponent<AudioSource>();
			source.spread = 30;
			source.minDistance = 5;
			source.maxDistance = 25;
			source.loop = true;
			source.volume = 1;
			source.spatialBlend = 1;
			this.clip_On = LanteTra.CachManager.GetSound("race.nos_on");
			this.clip_Off = LanteTra.CachManager.GetSound("race.nos_off");
			this.clip_Loop = LanteTra.CachManager.GetSound("race.nos_loop");
			this.effectPrefab = Resources.Load("misc/effect/nitro/nitro_1") as GameObject;
			if (effectPrefab == null)
				throw new System.Exception("Nitro effect prefab init exceotion");
			this.emitters = new List<ParticleSystem>(5);
			this.emittersGO = new List<GameObject>(5);
			targetCar.physic.engine.onNitroStatusChange += EngineNitroEtstusChange;

			this.isEnabled = false;
		}

		void EngineNitroEtstusChange(bool status)
		{
			if (status) {
				Play();
			} else {
				// Particles stop emitting at once, but the flame objects stay active until Update
				// finishes the fade-out and calls Stop.
				currentRoutine = Routine.fadeOut;
				routineProgress = 0;
				for (int i = 0; i < emitters.Count; i++) {
					emitters[i].Stop();
				}
				source.clip = clip_Off;
				source.loop = false;
				source.Play();
			}
		}

		internal void SetGroundLevel(float groundLevel)
		{
			this.groundLevel = groundLevel;
			// Before any emitter exists, the ground level is only stored. RegisterEmitter applies
			// it to the material when it creates one.
			if (lightMaterial != null) {
				lightMaterial.SetFloat("_GroundLevel", this.groundLevel);
			}
		}

		public void RegisterEmitter (GameObject dummy)
		{
			var spawnedEffect = Object.Instantiate(effectPrefab) as GameObject;
			var effectTransform = spawnedEffect.transform;
			effectTransform.parent = dummy.transform;
			effectTransform.localPosition = Vector3.zero;
			effectTransform.localRotation = Quaternion.identity;
			if (lightMaterial == null) {
				// The first emitter's Renderer.material gives a per-renderer material instance.
				// Its colour becomes the reference that Update scales.
				lightMaterial = effectTransform.Find("SpotLight").GetComponent<Renderer>().material;
				lightColor = lightMaterial.color;
				lightMaterial.SetFloat("_GroundLevel", groundLevel);
			} else {
				// Later emitters share the first instance, so one colour change in Update drives
				// every flame light.
				effectTransform.Find("SpotLight").GetComponent<Renderer>().sharedMaterial = lightMaterial;
			}
			var prticleComponent = spawnedEffect.GetComponent<ParticleSystem>();
			var main = prticleComponent.main;
			// Hierarchy scaling makes the particles follow the scale of the dummy they are
			// parented to.
			main.scalingMode = ParticleSystemScalingMode.Hierarchy;
			this.emitters.Add(prticleComponent);
			this.emittersGO.Add(spawnedEffect);
			// Flames start hidden and are shown only by Play.
			spawnedEffect.SetActive(false);
		}

		public void SetVolume (float volume)
		{
			this.masterValume = volume;
			source.volume = masterValume;
		}

		public void Play()
		{
			for(int i = 0; i < emittersGO.Count; i++) {
				emittersGO[i].SetActive(true);
			}
			for(int i = 0; i < emitters.Count; i++) {
				emitters[i].Play();
			}
			currentRoutine = Routine.fadeIn;
			routineProgress = 0;
			source.clip = clip_On;
			source.loop = false;
			source.Play();
			isEnabled = true;
		}
		public void Stop()
		{
			for(int i = 0; i < emittersGO.Count; i++) {
				emittersGO[i].SetActive(false);
			}
			source.Stop();
			isEnabled = false;
		}

		public void Update()
		{
			if (lightMaterial == null)
				return;

			routineProgress += Time.deltaTime;
			switch (currentRoutine) {
				case Routine.fadeIn:
					// The fade lasts 0.2 s and tops out at 80% of the base colour. After 0.1 s the
					// light is at 0.5 × 0.8 = 0.4 of lightColor.
					float fadeInVal = routineProgress / 0.2f;
					if (fadeInVal >= 1) {
						fadeInVal = 1;
						// When the fade-in completes, the one-shot on-clip is replaced by the
						// looping clip.
						currentRoutine = Routine.flame;
						source.clip = clip_Loop;
						source.loop = true;
						source.Play();
					}
					lightMaterial.color = lightColor * fadeInVal * 0.8f;
					break;

				case Routine.flame:
					// The light flickers randomly between 50% and 100% of the base colour,
					// re-rolled every frame.
					lightMaterial.color = lightColor * UnityEngine.Random.Range(0.5f, 1f);
					break;

				case Routine.fadeOut:
					float fadeInVall = routineProgress / 0.2f;

					if (fadeInVall >= 1) {
						fadeInVall = 1;
						currentRoutine = Routine.idle;
						Stop();
					}

					// The light dims from 80% to 0 over the same 0.2 s as the fade-in.
					lightMaterial.color = lightColor * (1 - fadeInVall) * 0.8f;
					break;
			}
		}

		/// <summary>
		/// Destroys the spawned flame objects and the shared light material instance.
		/// </summary>
		public void Remove()
		{
			for (int i = 0; i < emitters.Count; i++) {
				Object.Destroy(emitters[i].gameObject);
			}
			Object.Destroy(this.lightMaterial);
		}
	}
}
