/*
 * Plays exhaust backfires for one car. Each Play picks one of two cached pop clips at a random
 * pitch on a 3D AudioSource added to the sound emitter, then turns on a flash at every registered
 * exhaust dummy. Update, called every frame, counts the flash time down and hides the flashes when
 * it runs out. Remove destroys the flashes and the audio source and makes later Play calls do
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DB.Cars
{
    /// <summary>
    /// Exhaust backfire: a pop sound and a short flash at every exhaust dummy of the car. Play
    /// starts one bang; Update hides the flashes again after flashTime.
    /// </summary>
    public class Engine_Bangs
    {
        /// <summary>
        /// Seconds a flash stays visible after a bang, roughly five frames at 60 fps.
        /// </summary>
        const float flashTime = 0.08f;

        readonly AudioSource source;
        readonly AudioClip[] clips;
        readonly GameObject flashPrefab;
        readonly List<GameObject> flashes = new List<GameObject>(4);

        /// <summary>
        /// Kept apart from the source so that each Play restores the volume last set through
        /// SetVolume.
        /// </summary>
        float masterVolume = 1;
        float flashLeft;
        bool removed;

        public int playCount { get; private set; }

        public Engine_Bangs(Car targetCar, GameObject soundEmitter)
        {
            source = soundEmitter.AddComponent<AudioSource>();
            source.spread = 30;
            source.minDistance = 5;
            source.maxDistance = 30;
            source.loop = false;
            source.spatialBlend = 1;
            source.volume = masterVolume;

            clips = new AudioClip[]
            {
                LanteTra.CachManager.GetSound("race.bang_1"),
                LanteTra.CachManager.GetSound("race.bang_2"),
            };
            flashPrefab = Resources.Load("misc/effect/bangs/flash") as GameObject;
        }

        /// <summary>
        /// Adds a flash at an exhaust dummy; flashes stay hidden until a bang.
        /// </summary>
        public void RegisterEmitter(GameObject dummy)
        {
            // Without the prefab an empty object is used instead, so each dummy still gets one
            // entry in the list.
            GameObject flash = flashPrefab != null ? Object.Instantiate(flashPrefab) : null;
            if (flash == null)
                flash = new GameObject("bang flash");
            var flashTransform = flash.transform;
            flashTransform.parent = dummy.transform;
            flashTransform.localPosition = Vector3.zero;
            flashTransform.localRotation = Quaternion.identity;
            flash.SetActive(false);
            flashes.Add(flash);
        }

        public void SetVolume(float volume)
        {
            masterVolume = volume;
            source.volume = volume;
        }

        public void Play()
        {
            if (removed)
                return;

            playCount++;
            // The int overload of Random.Range excludes the upper bound, so the index is 0 or 1. A
            // clip that failed to load skips the sound, but the flash still fires.
            var clip = clips[Random.Range(0, clips.Length)];
            if (clip != null)
            {
                source.clip = clip;
                source.pitch = Random.Range(0.9f, 1.1f);
                source.volume = masterVolume;
                source.Play();
            }

            // A bang during a running flash restarts the full 0.08 s rather than adding to what is
            // left.
            flashLeft = flashTime;
            for (int i = 0; i < flashes.Count; i++)
                flashes[i].SetActive(true);
        }

        public void Update()
        {
            if (flashLeft <= 0)
                return;

            flashLeft -= Time.deltaTime;
            if (flashLeft <= 0)
            {
                for (int i = 0; i < flashes.Count; i++)
                    flashes[i].SetActive(false);
            }
        }

        public void Remove()
        {
            removed = true;
            for (int i = 0; i < flashes.Count; i++)
                Object.Destroy(flashes[i]);
            flashes.Clear();
            Object.Destroy(source);
        }
    }
}
