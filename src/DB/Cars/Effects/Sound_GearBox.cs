/*
 * Plays a random gear-shift clip each time the gearbox starts a shift. The clips come
 * asynchronously from the default gearbox bundle. Shifts before the bundle callback runs produce
 * no sound.
 */
using System.Collections.Generic;
using UnityEngine;
using DB.Physic.Car;
using LanteTra.Common;

namespace DB.Cars.Effects
{
	public class Sound_GearBox
	{
		public Sound_GearBox(Car targetCar, GameObject soundEmmitet)
		{
			this.source = soundEmmitet.AddComponent<AudioSource>();
			source.spread = 30;
			source.minDistance = 5;
			source.maxDistance = 20;
			source.loop = false;
			source.volume = 1;
			source.spatialBlend = 1;
			targetCar.physic.gearBox.onSwitchStart += GearSwitchStarted;

			LanteTra.BundleManager.LoadBundle("sound/gearbox/gbx-default","gbx-def",(bundle)=> {
				var bundleClips = bundle.GetAllObjects<AudioClip>();
				// The bundle's clip array is copied into a list for random picking.
				clips = new List<AudioClip>(bundleClips.Length);
				for (int i = 0; i < bundleClips.Length; i++) {
					clips.Add(bundleClips[i]);
				}
			});

		}

		public List<AudioClip> clips;
		AudioSource source;
		float masterValume = 1;

		public void SetVolume(float volume)
		{
			this.masterValume = volume;
			// Applies immediately because the source's volume is otherwise only set at
			// construction.
			source.volume = masterValume;
		}

		public void GearSwitchStarted(GearBox gbx)
		{
			// A sound bundle without clips has nothing to play either.
			if (clips != null && clips.Count > 0) {
				var toPlay = clips.GetRandom();
				// Stopping first cuts off the clip from the previous shift when shifts come in
				// quick succession.
				source.Stop();
				source.clip = toPlay;
				source.Play();
			}
		}
	}
}
