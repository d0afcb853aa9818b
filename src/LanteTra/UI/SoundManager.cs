using System.Collections.Generic;
using UnityEngine;

namespace LanteTra.UI {
    /// <summary>
    /// Interface and ambient sounds (clicks, race jingles, map backgrounds) played as 2D sounds
    /// through a small pool of AudioSources on one GameObject. A named sound is "bundle.clip"
    /// (e.g. "race.race_win") and is taken from the loaded sound assets (CachManager.GetSound).
    /// Every volume is multiplied by interfaceVolume (the settings' environment volume).
    /// </summary>
    public static class SoundManager {
        const int maxSources = 16;

        /// <summary>A sound that was started; Remove stops it (needed for looping sounds).</summary>
        public class ClipState {
            internal AudioSource source;
            internal float volume;
            bool _removed;

            internal ClipState(AudioSource source, float volume) {
                this.source = source;
                this.volume = volume;
            }

            /// <summary>True once removed, or once a non-looping sound has finished.</summary>
            public bool removed {
                get {
                    if (!_removed && source != null && !source.loop && !source.isPlaying) Release();
                    return _removed;
                }
            }

            public void Remove() {
                if (_removed) return;
                if (source != null) source.Stop();
                Release();
            }

            void Release() {
                _removed = true;
                playing.Remove(this);
                if (source != null) free.Push(source);
                source = null;
            }
        }

        static GameObject holder;
        static AudioListener sharedListener;
        static readonly Stack<AudioSource> free = new Stack<AudioSource>();
        static readonly List<ClipState> playing = new List<ClipState>();
        static float _interfaceVolume = 1f;

        /// <summary>Overall volume of interface sounds, 0..1; applied to the sounds playing now too.</summary>
        public static float interfaceVolume {
            get { return _interfaceVolume; }
            set {
                _interfaceVolume = Mathf.Clamp01(value);
                for (int i = 0; i < playing.Count; i++)
                    if (playing[i].source != null) playing[i].source.volume = playing[i].volume * _interfaceVolume;
            }
        }

        static GameObject GetHolder() {
            if (holder == null) {
                holder = new GameObject("SoundManager");
                Object.DontDestroyOnLoad(holder);
            }
            return holder;
        }

        /// <summary>
        /// Adds an AudioListener of its own, for scenes whose camera has none (loading screen,
        /// garage); ReleaseSharedListener removes it.
        /// </summary>
        public static void CreateSharedListener() {
            if (sharedListener == null) sharedListener = GetHolder().AddComponent<AudioListener>();
        }

        public static void ReleaseSharedListener() {
            if (sharedListener != null) {
                Object.Destroy(sharedListener);
                sharedListener = null;
            }
        }

        /// <summary>
        /// Plays a named sound ("bundle.clip"); nothing happens (null is returned) when the sound
        /// is not loaded.
        /// </summary>
        public static ClipState PlayIntarface(string name, float volume = 1f, bool loop = false, float delay = 0f, float pitch = 1f, bool restartSame = true) {
            if (string.IsNullOrEmpty(name)) return null;
            return PlayIntarface(CachManager.GetSound(name), volume, loop, delay, pitch, restartSame);
        }

        /// <summary>
        /// Plays a clip at volume × interfaceVolume, after delay seconds, at the given pitch. With
        /// restartSame a copy of this clip that is still playing is stopped first, so quick repeats
        /// do not pile up; false lets them overlap.
        /// </summary>
        public static ClipState PlayIntarface(AudioClip clip, float volume = 1f, bool loop = false, float delay = 0f, float pitch = 1f, bool restartSame = true) {
            if (clip == null) return null;

            Collect();
            if (restartSame) {
                for (int i = playing.Count - 1; i >= 0; i--)
                    if (playing[i].source != null && playing[i].source.clip == clip && !playing[i].source.loop)
                        playing[i].Remove();
            }

            AudioSource source = TakeSource();
            source.clip = clip;
            source.loop = loop;
            source.pitch = pitch;
            source.spatialBlend = 0f;
            source.volume = volume * _interfaceVolume;

            var state = new ClipState(source, volume);
            playing.Add(state);
            if (delay > 0f) source.PlayDelayed(delay);
            else source.Play();
            return state;
        }

        /// <summary>Frees the sources of sounds that have ended.</summary>
        static void Collect() {
            for (int i = playing.Count - 1; i >= 0; i--) {
                if (i >= playing.Count) continue;
                var s = playing[i];
                if (s.source == null || (!s.source.loop && !s.source.isPlaying)) s.Remove();
            }
        }

        static AudioSource TakeSource() {
            while (free.Count > 0) {
                var s = free.Pop();
                if (s != null) return s;
            }

            if (playing.Count < maxSources) {
                var source = GetHolder().AddComponent<AudioSource>();
                source.playOnAwake = false;
                return source;
            }

            // All sources busy: the oldest non-looping sound gives its source up.
            for (int i = 0; i < playing.Count; i++) {
                if (playing[i].source != null && !playing[i].source.loop) {
                    playing[i].Remove();
                    return free.Pop();
                }
            }

            var extra = GetHolder().AddComponent<AudioSource>();
            extra.playOnAwake = false;
            return extra;
        }
    }
}
