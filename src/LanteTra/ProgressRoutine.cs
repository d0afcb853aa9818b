using System;

using LanteTra.Develop;

namespace LanteTra
{
    /// <summary>
    /// Runs an action every frame for duration seconds with the progress from 0 to 1 (the last
    /// call gets exactly 1), then onComplited. The frames' delta time comes through Application's
    /// update, unscaled by any environment time scale, so it can ease the time scale itself.
    /// It starts with Start; Stop ends it early without onComplited.
    /// </summary>
    public class ProgressRoutine : IUpdatableObject
    {
        readonly Action<float> action;
        readonly float duration;
        float time;
        bool running;

        public Action onComplited;

        public ProgressRoutine(Action<float> action, float duration)
        {
            this.action = action;
            this.duration = duration < 0f ? 0f : duration;
        }

        public bool active
        {
            get { return running; }
        }

        public float progress
        {
            get { return duration > 0f ? System.Math.Min(1f, time / duration) : 1f; }
        }

        public ProgressRoutine Start()
        {
            if (running)
                return this;
            running = true;
            time = 0f;
            Application.RegisterUpdatableObject(this);
            return this;
        }

        public void Stop()
        {
            if (!running)
                return;
            running = false;
            Application.RemoveUpdatableObject(this);
        }

        public void BeforeUpdate(float deltaTime)
        {
            if (!running)
                return;
            time += deltaTime;
            float p = progress;
            try
            {
                if (action != null)
                    action(p);
            }
            catch (Exception e)
            {
                DevTools.Report("ProgressRoutine exception: " + e.Message, e.StackTrace, ReportLevel.error);
            }
            if (p >= 1f && running)
            {
                Stop();
                if (onComplited != null)
                    onComplited();
            }
        }

        public void AfterUpdate(float deltaTime)
        {
        }
    }
}
