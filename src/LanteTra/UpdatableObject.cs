using System;

namespace LanteTra
{
    /// <summary>
    /// Runs a callback with the frame's delta time once per frame (in BeforeUpdate) while
    /// enabled. With a life time &gt;= 0 it disables itself when the time is over and calls
    /// onComplited; a negative life time runs until Disable.
    /// Enable/Disable register it with Application (RegisterUpdatableObject does the same).
    /// </summary>
    public class UpdatableObject : IUpdatableObject
    {
        readonly Action<float> update;
        readonly float lifeTime;
        float time;

        public Action onComplited;

        public UpdatableObject(Action<float> update, float lifeTime = -1f)
        {
            this.update = update;
            this.lifeTime = lifeTime;
        }

        public bool enabled
        {
            get { return Application.IsRegistered(this); }
        }

        public float elapsedTime
        {
            get { return time; }
        }

        /// <summary>
        /// Answers the object, so a caller can chain onComplited.
        /// </summary>
        public UpdatableObject Enable()
        {
            Application.RegisterUpdatableObject(this);
            return this;
        }

        public void Disable()
        {
            Application.RemoveUpdatableObject(this);
        }

        public void BeforeUpdate(float deltaTime)
        {
            time += deltaTime;
            if (update != null)
            {
                update(deltaTime);
            }
            if (lifeTime >= 0f && time >= lifeTime)
            {
                Disable();
                if (onComplited != null)
                {
                    onComplited();
                }
            }
        }

        public void AfterUpdate(float deltaTime)
        {
        }
    }
}
