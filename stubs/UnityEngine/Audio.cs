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

        /// <summary>
        /// The stream argument is ignored here; in Unity it makes the clip a streamed clip.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip c = new AudioClip();
            c.name = name;
            c.samples = lengthSamples;
            c.channels = Math.Max(1, channels);
            c.frequency = frequency;
            return c;
        }
    }

    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        bool m_Playing;
        float m_StartTime;
        readonly Dictionary<AudioSourceCurveType, AnimationCurve> m_Curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float spread { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;

        /// <summary>Playing from Play until Stop, or until a non-looping clip's length (at this pitch) has passed in game time.</summary>
        public bool isPlaying
        {
            get
            {
                if (!m_Playing) return false;
                if (loop || m_Clip == null || m_Clip.length <= 0f) return true;
                float p = Math.Abs(pitch) > 0.0001f ? Math.Abs(pitch) : 0.0001f;
                // Unlike Unity, which reports real playback, this decides from Time.time and the
                // clip length alone: a 2 s clip at pitch 2 turns false 1 s after Play.
                if (Time.time - m_StartTime < m_Clip.length / p) return true;
                m_Playing = false;
                return false;
            }
        }

        public void Play() { m_Playing = true; m_StartTime = Time.time; }
        public void PlayDelayed(float delay) { Play(); m_StartTime = Time.time + delay; }
        public void Stop() { m_Playing = false; }
        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) { m_Curves[type] = curve; }

        internal override Component CloneComponent()
        {
            AudioSource copy = (AudioSource)base.CloneComponent();
            copy.m_Playing = false;
            typeof(AudioSource).GetField("m_Curves", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(copy, new Dictionary<AudioSourceCurveType, AnimationCurve>(m_Curves));
            return copy;
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
