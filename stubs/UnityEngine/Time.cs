// Stand-in for Unity's Time: frame clock driven by the host (the Player calls Advance each frame).
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static float s_deltaTime = 1f / 30f;
        static float s_smoothDeltaTime = 1f / 30f;

        public static float deltaTime { get { return s_deltaTime; } }
        public static float smoothDeltaTime { get { return s_smoothDeltaTime; } }
        public static float time { get; private set; }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        /// <summary>Host: starts a new frame of <paramref name="dt"/> seconds (scaled by timeScale).</summary>
        internal static void Advance(float dt)
        {
            if (dt < 0f) dt = 0f;
            float capped = dt > maximumDeltaTime ? maximumDeltaTime : dt;
            s_deltaTime = capped * timeScale;
            s_smoothDeltaTime = s_smoothDeltaTime * 0.8f + s_deltaTime * 0.2f;
            time += s_deltaTime;
            frameCount++;
            Object.HostProcessDelayedDestroys();
        }
    }
}
