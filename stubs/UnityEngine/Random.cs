// Stand-in for Unity's Random: a seeded xorshift128 generator whose state can be saved and restored.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Random also offers rotation and ColorHSV; this one has neither.
    /// </summary>
    public static class Random
    {
        [Serializable]
        public struct State
        {
            [SerializeField] internal uint s0;
            [SerializeField] internal uint s1;
            [SerializeField] internal uint s2;
            [SerializeField] internal uint s3;
        }

        static State s_state = Seeded(Environment.TickCount);
        static int s_seed;

        static State Seeded(int seed)
        {
            State st;
            unchecked
            {
                st.s0 = (uint)seed;
                st.s1 = st.s0 * 1812433253u + 1u;
                st.s2 = st.s1 * 1812433253u + 1u;
                st.s3 = st.s2 * 1812433253u + 1u;
            }
            return st;
        }

        static uint NextUInt()
        {
            unchecked
            {
                uint t = s_state.s0 ^ (s_state.s0 << 11);
                s_state.s0 = s_state.s1;
                s_state.s1 = s_state.s2;
                s_state.s2 = s_state.s3;
                s_state.s3 = s_state.s3 ^ (s_state.s3 >> 19) ^ t ^ (t >> 8);
                return s_state.s3;
            }
        }

        /// <summary>Float in [0,1] inclusive, as Unity's Random.value.</summary>
        static float NextFloat() { return (NextUInt() & 0x7FFFFFu) / 8388607f; }

        public static void InitState(int seed)
        {
            s_seed = seed;
            s_state = Seeded(seed);
        }

        [Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
        public static int seed
        {
            get { return s_seed; }
            set { InitState(value); }
        }

        public static State state
        {
            get { return s_state; }
            set { s_state = value; }
        }

        public static float value { get { return NextFloat(); } }

        public static float Range(float min, float max)
        {
            float t = NextFloat();
            return min + (max - min) * t;
        }

        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max)
            {
                uint span = (uint)(max - min);
                return min + (int)(NextUInt() % span);
            }
            uint back = (uint)(min - max);
            return min - (int)(NextUInt() % back);
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 dir = onUnitSphere;
                float r = (float)Math.Pow(NextFloat(), 1.0 / 3.0);
                return dir * r;
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float a = Range(0f, 2f * Mathf.PI);
                float r = Mathf.Sqrt(Mathf.Max(0f, 1f - z * z));
                return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, 2f * Mathf.PI);
                float r = Mathf.Sqrt(NextFloat());
                return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a));
            }
        }

        public static Quaternion rotationUniform
        {
            get
            {
                float u1 = NextFloat(), u2 = NextFloat(), u3 = NextFloat();
                float s1 = Mathf.Sqrt(1f - u1), s2 = Mathf.Sqrt(u1);
                return new Quaternion(
                    s1 * Mathf.Sin(2f * Mathf.PI * u2),
                    s1 * Mathf.Cos(2f * Mathf.PI * u2),
                    s2 * Mathf.Sin(2f * Mathf.PI * u3),
                    s2 * Mathf.Cos(2f * Mathf.PI * u3));
            }
        }
    }
}
