using System;
using UnityEngine;

namespace LanteTra.UI {
    /// <summary>
    /// Background music: one looping track at a time (Resources "music/&lt;name&gt;"), played at
    /// correntVolume × globalVolume. globalVolume is the settings' music volume, correntVolume the
    /// level the current scene wants. Changes of track or volume fade over fadeTime seconds.
    /// </summary>
    public static class MusicManager {
        const float fadeTime = 1f;

        static GameObject holder;
        static AudioSource source;
        static UpdatableObject updater;
        static string trackName;
        static float _globalVolume = 1f;
        static float _correntVolume = 1f;
        // Level of the fade, 0..1: the track plays at fade × correntVolume × globalVolume.
        static float fade;
        static float fadeTarget;
        static bool stopWhenSilent;

        /// <summary>The settings' music volume, 0..1.</summary>
        public static float globalVolume {
            get { return _globalVolume; }
            set {
                _globalVolume = Mathf.Clamp01(value);
                ApplyVolume();
            }
        }

        /// <summary>The volume the current scene wants for its music, 0..1.</summary>
        public static float correntVolume {
            get { return _correntVolume; }
            set {
                _correntVolume = Mathf.Clamp01(value);
                ApplyVolume();
            }
        }

        public static bool playing {
            get { return source != null && source.isPlaying; }
        }

        /// <summary>
        /// Plays the named track, looping, fading in; the same track already playing keeps playing.
        /// onLoaded is called once the track is loaded (also when it could not be found).
        /// </summary>
        public static void Play(string name, Action onLoaded = null) {
            Init();
            if (name != trackName || !source.isPlaying) {
                AudioClip clip = UnityEngine.Resources.Load<AudioClip>("music/" + name);
                trackName = name;
                if (clip != null) {
                    source.Stop();
                    source.clip = clip;
                    source.loop = true;
                    fade = 0f;
                    ApplyVolume();
                    source.Play();
                }
            }
            fadeTarget = 1f;
            stopWhenSilent = false;
            updater.Enable();
            if (onLoaded != null) onLoaded();
        }

        /// <summary>Stops the music: smooth fades it out first, otherwise it stops at once.</summary>
        public static void Disable(bool smooth) {
            if (source == null) return;
            if (smooth && source.isPlaying) {
                fadeTarget = 0f;
                stopWhenSilent = true;
                updater.Enable();
                return;
            }
            source.Stop();
            fade = 0f;
            trackName = null;
            updater.Disable();
        }

        static void Init() {
            if (holder != null) return;
            holder = new GameObject("MusicManager");
            UnityEngine.Object.DontDestroyOnLoad(holder);
            source = holder.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.spatialBlend = 0f;
            updater = new UpdatableObject(Update);
        }

        static void Update(float deltaTime) {
            fade = Mathf.MoveTowards(fade, fadeTarget, deltaTime / fadeTime);
            ApplyVolume();
            if (fade == fadeTarget) {
                if (stopWhenSilent && fade <= 0f) {
                    source.Stop();
                    trackName = null;
                    stopWhenSilent = false;
                }
                updater.Disable();
            }
        }

        static void ApplyVolume() {
            if (source != null) source.volume = fade * _correntVolume * _globalVolume;
        }
    }
}
