using UnityEngine;

namespace LanteTra.Common
{
    /// <summary>
    /// Driver's eye in the cockpit (prefab "effects.cptCam"): position in the car, and how far the
    /// camera slides (x, y) and pitches with the car's acceleration.
    /// </summary>
    public struct CockpitCameraParams
    {
        public Vector3 position;
        public AnimationCurve xOffsetByAccel;
        public AnimationCurve yOffsetByAccel;
        public AnimationCurve pitchByAccel;
    }
}
