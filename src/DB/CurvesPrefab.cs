using UnityEngine;

namespace DB
{
    /// <summary>
    /// The easing curves the UI animations share. Each runs from value 0 at time 0 to value 1 at
    /// time 1; they differ in where the motion is fast.
    /// </summary>
    public static class CurvesPrefab
    {
        static AnimationCurve _smoothStop;
        static AnimationCurve _smoothStart;
        static AnimationCurve _smoothStartMiddle;
        static AnimationCurve _smoothInertial;

        /// <summary>
        /// Starts fast and slows to a stop (ease out).
        /// </summary>
        public static AnimationCurve smoothStop
        {
            get
            {
                if (_smoothStop == null)
                    _smoothStop = new AnimationCurve(new Keyframe(0f, 0f, 2f, 2f), new Keyframe(1f, 1f, 0f, 0f));
                return _smoothStop;
            }
        }

        /// <summary>
        /// Starts at rest and speeds up to the end (ease in).
        /// </summary>
        public static AnimationCurve smoothStart
        {
            get
            {
                if (_smoothStart == null)
                    _smoothStart = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 2f));
                return _smoothStart;
            }
        }

        /// <summary>
        /// At rest at both ends, fastest in the middle (ease in and out).
        /// </summary>
        public static AnimationCurve smoothStartMiddle
        {
            get
            {
                if (_smoothStartMiddle == null)
                    _smoothStartMiddle = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(0.5f, 0.5f, 1.5f, 1.5f), new Keyframe(1f, 1f, 0f, 0f));
                return _smoothStartMiddle;
            }
        }

        /// <summary>
        /// Starts fast, carries a little past the end and settles back on it.
        /// </summary>
        public static AnimationCurve smoothInertial
        {
            get
            {
                if (_smoothInertial == null)
                    _smoothInertial = new AnimationCurve(new Keyframe(0f, 0f, 3f, 3f), new Keyframe(0.7f, 1.05f, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f));
                return _smoothInertial;
            }
        }
    }
}
