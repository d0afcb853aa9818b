using System;

using LanteTra.Develop;

namespace LanteTra
{
    /// <summary>
    /// Calls an action after a delay in seconds, counted from the frames' delta time through
    /// Application's update. A repeating timer calls it every delay until Remove; a single one
    /// removes itself after the call. onUpdate, when given, gets the progress (0..1) of the
    /// current period each frame. The name labels the timer in error reports.
    /// A timer starts when created.
    /// </summary>
    public class Timer : IUpdatableObject
    {
        readonly float delay;
        readonly Action action;
        readonly Action<float> onUpdate;
        readonly bool repeat;
        float time;
        bool removed;

        public readonly string name;

        public Timer(float delay, Action action, string name, bool repeat = false, Action<float> onUpdate = null)
        {
            this.delay = delay < 0f ? 0f : delay;
            this.action = action;
            this.name = name;
            this.repeat = repeat;
            this.onUpdate = onUpdate;
            Application.RegisterUpdatableObject(this);
        }

        public bool active
        {
            get { return !removed; }
        }

        /// <summary>
        /// Seconds left until the next call.
        /// </summary>
        public float timeLeft
        {
            get { return removed ? 0f : System.Math.Max(0f, delay - time); }
        }

        public void Remove()
        {
            if (removed)
            {
                return;
            }
            removed = true;
            Application.RemoveUpdatableObject(this);
        }

        public void BeforeUpdate(float deltaTime)
        {
            if (removed)
            {
                return;
            }
            time += deltaTime;
            if (onUpdate != null)
            {
                onUpdate(delay > 0f ? System.Math.Min(1f, time / delay) : 1f);
            }
            if (time < delay)
            {
                return;
            }

            if (repeat)
            {
                time -= delay;
                if (time >= delay)
                {
                    // A long frame fires once, not once per missed period.
                    time = 0f;
                }
            }
            else
            {
                Remove();
            }

            try
            {
                if (action != null)
                {
                    action();
                }
            }
            catch (Exception e)
            {
                DevTools.Report("Timer '" + name + "' exception: " + e.Message, e.StackTrace, ReportLevel.error);
            }
        }

        public void AfterUpdate(float deltaTime)
        {
        }

        public override string ToString()
        {
            return "Timer " + name;
        }
    }
}
