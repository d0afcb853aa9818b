/*
 * Defines a weighted graph of road segments for the profile-select scene. Init registers each
 * segment in a static table with its length and weighted transitions. GetInitSegment picks a
 * random starting node, and GetNext takes one random step by weight. Lookups need Init to have
 * run, and after Release the table is gone until Init runs again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DB.ProfileSelect
{
    public class Segment  
    {
        private readonly Transition[] transitions;
        public readonly SegmentID id;
        public readonly float length;

        /// <summary>
        /// The sum of all transition weights is computed once, so GetNext can scale a single random
        /// draw to it.
        /// </summary>
        private readonly float totalTransactionWeight;
        
        private static Dictionary<SegmentID, Segment> availableSegments;

        Segment(SegmentID id, float length, params Transition[] transitions)
        {
            this.id = id;
            this.transitions = transitions;
            this.length = length;

            float sum = 0;
            foreach (Transition t in transitions)
                sum += t.weight;
            totalTransactionWeight = sum;
        }
        public Segment GetNext()
        {
            // Scales the draw to the total weight, then subtracts each weight in order until the
            // value reaches zero or below. For test_segment the weights 1 and 0.2 sum to 1.2. A
            // draw of 0.5 gives about 0.599, which goes negative after the first weight and picks
            // test_segment_2. Only draws above about 0.834 reach the second transition.
            float value = UnityEngine.Random.value * totalTransactionWeight - 0.001f;
            foreach (Transition t in transitions)
            {
                value -= t.weight;
                if (value <= 0)
                    return Get(t.target);
            }
            // This is reached only if rounding leaves the value above zero after every weight. It
            // falls back to the first transition.
            return Get(transitions[0].target);
        }

        #region Static

        public static void Init()
        {
            availableSegments = new Dictionary<SegmentID, Segment>(50);
            
            Add(SegmentID.test_segment, 16.508f,
                new Transition(SegmentID.test_segment_2, 1),
                new Transition(SegmentID.test_segment, 0.2f)
                );
            Add(SegmentID.test_segment_2, 16.508f,
                new Transition(SegmentID.test_segment_2, 0.2f),
                new Transition(SegmentID.test_segment, 1)
                );
        }
        public static void Release()
        {
            availableSegments.Clear();
            availableSegments = null;
        }

        static Segment Get(SegmentID id)
        {
            if (!availableSegments.ContainsKey(id))
                throw new Exception("Segment not found "+id);

            return availableSegments[id];
        }
        public static Segment GetInitSegment()
        {
            SegmentID[] ids = new SegmentID[]
            {
                SegmentID.test_segment,
                SegmentID.test_segment_2
            };

            // Random.Range with int bounds excludes the upper bound, so both listed ids are
            // equally likely.
            return Get(ids[UnityEngine.Random.Range(0, ids.Length)]);
        }

        private static void Add(SegmentID id, float length, params Transition[] transitions)
        {
            Segment segment = new Segment(id, length, transitions);
            // Dictionary.Add throws on a repeated id, so each segment can be registered once per
            // Init.
            availableSegments.Add(segment.id, segment);
        }

        private struct Transition
        {
            public readonly SegmentID target;
            public readonly float weight;

            public Transition(SegmentID target, float weight)
            {
                this.target = target;
                this.weight = weight;
            }
        }

        #endregion
    }
}
