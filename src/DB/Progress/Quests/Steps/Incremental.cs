using System.Collections.Generic;
using System.Text;
using LanteTra.Common;

namespace DB.Progress.Quests.Steps
{
    /// <summary>
    /// A step that counts up to needCount (wins, silver farmed, chests opened...). Each deriving
    /// step listens to its events and calls IncrementCount; the step completes once the count
    /// reaches needCount. The count is saved with the quest.
    /// </summary>
    public abstract class Incremental : QuestStep
    {
        public readonly int needCount;
        int _count;

        protected Incremental(Quest quest, int needCount, int skipPrice) : base(quest, skipPrice)
        {
            this.needCount = needCount > 0 ? needCount : 1;
        }

        /// <summary>
        /// The count so far (never above needCount).
        /// </summary>
        public int correntCount
        {
            get { return _count; }
        }

        public override string prorgessString
        {
            get { return GetProgressString_Numbers(_count, needCount); }
        }

        /// <summary>
        /// Adds delta to the count (not below zero); reaching needCount completes the step.
        /// Nothing changes once the step is complete.
        /// </summary>
        protected void IncrementCount(int delta)
        {
            if (complited) return;
            SetCount(_count + delta);
            if (_count >= needCount)
                Complited();
        }

        /// <summary>
        /// Starts the count over (a streak broken).
        /// </summary>
        protected void ResetValue()
        {
            if (complited) return;
            SetCount(0);
        }

        void SetCount(int value)
        {
            if (value < 0) value = 0;
            if (value > needCount) value = needCount;
            _count = value;
            progress = (float)_count / needCount;
        }

        public override void ToJSON(StringBuilder stream)
        {
            stream.Append("\"c\":").Append(_count);
        }

        public override void ParceJSON(Dictionary<string, object> json)
        {
            SetCount(json.GetInt("c", 0));
            if (_count >= needCount)
                Complited(true);
        }
    }
}
