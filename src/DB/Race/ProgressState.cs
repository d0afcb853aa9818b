/*
 * Per-member race results and timings: Reset marks the timings with -1, meaning not yet measured,
 * and ParseFromChank fills the fields from a received chunk in a fixed read order.
 */
using UnityEngine;

namespace DB.Race
{
    public class ProgressState
    {

        public bool raceEnded;

        public float raceTime;
        public float to100;
        public float reaction;
        public float rollout;
        public float speed;

        public int shiftingGood;
        public int shiftingBest;

        public int startingTier;

        public bool winner;

        public float heatingState;

        public bool isDefault;




        public ProgressState()
        {
            Reset();
        }


        public void Reset()
        {
            raceEnded = false;
            winner = false;

            heatingState = 0f;

            // The -1 sentinel marks a timing as unmeasured; Reset leaves shiftingGood,
            // shiftingBest, startingTier and isDefault unchanged.
            raceTime = -1;
            to100 = -1;
            reaction = -1;
            rollout = -1;
            speed = -1;
        }

        /// <summary>
        /// Each read builds a new instance flagged isDefault; the constructor already calls Reset,
        /// so the second call changes nothing.
        /// </summary>
        public static ProgressState byDefault
        {
            get
            {
                var i = new ProgressState();
                i.Reset();
                i.isDefault = true;
                return i;
            } 
        }


        /// <summary>
        /// Reads two flag bytes, where any non-zero value is true, then three byte counts, then six
        /// fixed floats; the writer must use the same order, and isDefault is left untouched.
        /// </summary>
        internal void ParseFromChank(Online.Chank stateChank)
        {
            raceEnded = !(stateChank.ReadByte() == 0);
            winner = !(stateChank.ReadByte() == 0);

            shiftingGood = stateChank.ReadByte();
            shiftingBest = stateChank.ReadByte();
            startingTier = stateChank.ReadByte();
            raceTime = stateChank.ReadFixedFloat();
            to100 = stateChank.ReadFixedFloat();
            reaction = stateChank.ReadFixedFloat();
            rollout = stateChank.ReadFixedFloat();
            speed = stateChank.ReadFixedFloat();
            heatingState = stateChank.ReadFixedFloat();
        }
    }
}
