// Stand-in for Unity's audio: AudioClip, AudioSource and AudioListener hold their values and play time; no sound is output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public bool loadInBackground { get { return false; } }
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
        public bool preloadAudioData { get { return true; } }
        float[] m_Data;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip c = new AudioClip();
            c.name = name;
            c.samples = lengthSamples;
            c.channels = Math.Max(1, channels);
            c.frequency = frequency;
            return c;
        }
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data == null) m_Data = new float[samples * channels];
            Array.Copy(data, 0, m_Data, Math.Min(offsetSamples * channels, m_Data.Length), Math.Min(data.Length, m_Data.Length - Math.Min(offsetSamples * channels, m_Data.Length)));
            return true;
        }
        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_Data == null) { Array.Clear(data, 0, data.Length); return true; }
            int start = Math.Min(offsetSamples * channels, m_Data.Length);
            Array.Copy(m_Data, start, data, 0, Math.Min(data.Length, m_Data.Length - start));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        bool m_Playing;
        bool m_Paused;
        float m_StartTime;
        readonly Dictionary<AudioSourceCurveType, AnimationCurve> m_Curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public bool spatialize { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }

        /// <summary>Playing from Play until Stop, or until a non-looping clip's length (at this pitch) has passed in game time.</summary>
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused) return false;
                if (loop || m_Clip == null || m_Clip.length <= 0f) return true;
                float p = Math.Abs(pitch) > 0.0001f ? Math.Abs(pitch) : 0.0001f;
                if (Time.time - m_StartTime < m_Clip.length / p) return true;
                m_Playing = false;
                return false;
            }
        }
        public float time
        {
            get
            {
                if (!m_Playing || m_Clip == null || m_Clip.length <= 0f) return 0f;
                float t = (Time.time - m_StartTime) * pitch;
                return loop ? Mathf.Repeat(t, m_Clip.length) : Mathf.Min(t, m_Clip.length);
            }
            set { m_StartTime = Time.time - value / (Math.Abs(pitch) > 0.0001f ? pitch : 1f); }
        }
        public int timeSamples
        {
            get { return m_Clip != null ? (int)(time * m_Clip.frequency) : 0; }
            set { if (m_Clip != null && m_Clip.frequency > 0) time = (float)value / m_Clip.frequency; }
        }

        public void Play() { m_Playing = true; m_Paused = false; m_StartTime = Time.time; }
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); m_StartTime = Time.time + delay; }
        public void PlayScheduled(double time) { Play(); }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() { m_Paused = true; }
        public void UnPause() { m_Paused = false; }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) { m_Curves[type] = curve; }
        public AnimationCurve GetCustomCurve(AudioSourceCurveType type)
        {
            AnimationCurve c;
            return m_Curves.TryGetValue(type, out c) ? c : new AnimationCurve();
        }
        public void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }

        internal override Component CloneComponent()
        {
            AudioSource copy = (AudioSource)base.CloneComponent();
            copy.m_Playing = false;
            typeof(AudioSource).GetField("m_Curves", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(copy, new Dictionary<AudioSourceCurveType, AnimationCurve>(m_Curves));
            return copy;
        }
    }

    public enum FFTWindow { Rectangular = 0, Triangle = 1, Hamming = 2, Hanning = 3, Blackman = 4, BlackmanHarris = 5 }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public static class AudioSettings
    {
        public static int outputSampleRate { get; set; } = 44100;
        public static double dspTime { get { return Time.realtimeSinceStartup; } }
    }
}
