using System;

namespace LanteTra
{
    /// <summary>
    /// Counts an integer shown on screen (money labels) from its current value to a new one over
    /// a fixed time, calling onUpdate with each value on the way; SetValue jumps at once.
    /// </summary>
    public class Incrementor : IUpdatableObject
    {
        readonly float time;
        float progress;
        int from;
        int target;
        int current;
        bool running;
        bool removed;

        public Action<int> onUpdate;

        public Incrementor(float time)
        {
            this.time = time;
        }

        public int value
        {
            get { return current; }
        }

        public void SetValue(int value)
        {
            Stop();
            from = target = current = value;
            Notify();
        }

        /// <summary>
        /// Counts from the value shown now to the new one in the Incrementor's time.
        /// </summary>
        public void SetValueSmooth(int value)
        {
            if (removed)
            {
                return;
            }
            from = current;
            target = value;
            progress = 0f;
            if (time <= 0f || from == target)
            {
                SetValue(value);
                return;
            }
            if (!running)
            {
                running = true;
                Application.RegisterUpdatableObject(this);
            }
        }

        public void Remove()
        {
            removed = true;
            onUpdate = null;
            Stop();
        }

        void Stop()
        {
            if (running)
            {
                running = false;
                Application.RemoveUpdatableObject(this);
            }
        }

        void Notify()
        {
            if (onUpdate != null)
            {
                onUpdate(current);
            }
        }

        public void BeforeUpdate(float deltaTime)
        {
            progress += deltaTime / time;
            if (progress >= 1f)
            {
                current = target;
                Stop();
            }
            else
            {
                current = from + (int)System.Math.Round((target - (double)from) * progress);
            }
            Notify();
        }

        public void AfterUpdate(float deltaTime)
        {
        }
    }
}
