/*
 * Base class for achievements whose count can go back down. IncrementCount clamps at the target
 * and calls Reach. DecrementCount floors the count at zero, and ResetProgress sets it to zero.
 * maximunValue becomes the target only when it is reached.
 */
using System;
using UnityEngine;

namespace DB.Progress.Achivements
{
    public abstract class Revertable : Achivement
    {
        public readonly int targetCount;
        public int currentCount { get; private set; }
        public int maximunValue { get; private set; }

        public Revertable(AchivementId id, int targetCount) : base(id)
        {
            this.targetCount = targetCount;
        }

        protected void IncrementCount(int count)
        {
            this.currentCount += count;
            if (this.currentCount >= targetCount)
            {
                this.currentCount = targetCount;
                this.maximunValue = targetCount;
                Reach();
            }
            else if (targetCount > maximunValue)
            {
                SetProgress((float)currentCount / targetCount);
            }
        }
        protected void DecrementCount(int count)
        {
            this.currentCount -= count;
            if (this.currentCount < 0)
                this.currentCount = 0;
        }
        protected void ResetProgress()
        {
            currentCount = 0;
        }
    }
}
