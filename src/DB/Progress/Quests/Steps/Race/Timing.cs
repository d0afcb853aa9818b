using System.Collections.Generic;
using System.Text;
using LanteTra.Common;

namespace DB.Progress.Quests.Steps.Race
{
    /// <summary>
    /// A step won by reaching a value in a race: a race time at or under the target (target below
    /// start) or a speed at or over it (target above start). Progress is how far the best value so
    /// far has come from start towards target; the best value is saved with the quest.
    /// </summary>
    public abstract class Timing : QuestStep
    {
        protected readonly float startValue;
        protected readonly float targetValue;
        float _best;

        protected Timing(Quest quest, float startValue, float targetValue, int skipPrice) : base(quest, skipPrice)
        {
            this.startValue = startValue;
            this.targetValue = targetValue;
            _best = startValue;
        }

        bool lowerIsBetter
        {
            get { return targetValue < startValue; }
        }

        /// <summary>
        /// The best value reached so far (start value before any race).
        /// </summary>
        public float bestTime
        {
            get { return _best; }
        }

        public override string prorgessString
        {
            get { return GetProgressString_CurrentTime(_best); }
        }

        /// <summary>
        /// Records a value reached in a race: kept when it is better than the best so far, and the
        /// step completes when it reaches the target.
        /// </summary>
        protected void SetTime(float value)
        {
            if (complited) return;
            bool better = lowerIsBetter ? value < _best : value > _best;
            if (better)
                Apply(value);
            if (Reached(_best))
                Complited();
        }

        bool Reached(float value)
        {
            return lowerIsBetter ? value <= targetValue : value >= targetValue;
        }

        void Apply(float value)
        {
            _best = value;
            float span = targetValue - startValue;
            float p = span == 0f ? 1f : (_best - startValue) / span;
            if (p < 0f) p = 0f;
            if (p > 1f) p = 1f;
            progress = p;
        }

        public override void ToJSON(StringBuilder stream)
        {
            stream.Append("\"best\":").Append(_best.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public override void ParceJSON(Dictionary<string, object> json)
        {
            Apply(json.GetFloat("best", startValue));
            if (Reached(_best))
                Complited(true);
        }
    }
}
