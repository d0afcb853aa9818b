/*
 * Base class for achievements that count events up to a fixed target. IncrementCount adds to the
 * count, clamps it at the target and calls Reach once the target is met. Otherwise it reports the
 * fraction done as progress. The count is saved and loaded under the "count" key, alongside the
 * base achievement fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using LanteTra.Common;

namespace DB.Progress.Achivements
{
    public abstract class Incremental : Achivement
    {
        public readonly int targetCount;
        public int currentCount { get; private set; }
        public Incremental(AchivementId id, int targetCount) : base(id)
        {
            this.targetCount = targetCount;
        }

        protected void IncrementCount(int count)
        {
            this.currentCount += count;
            if (this.currentCount >= targetCount)
            {
                this.currentCount = targetCount;
                Reach();
            } 
            else
            {
                // For example, a target of 50 with 10 counted reports 0.2.
                SetProgress((float)currentCount / targetCount);
            }            
        }


        protected override void ParceJSON(Dictionary<string, object> root)
        {
            base.ParceJSON(root);
            currentCount = root.GetInt("count", 0);
        }
        protected override void ToJSON(StringBuilder stream)
        {
            base.ToJSON(stream);

            stream.Append(",\"count\":").Append(currentCount);
        }
    }
}
