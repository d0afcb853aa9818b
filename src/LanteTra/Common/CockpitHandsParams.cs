using UnityEngine;

namespace LanteTra.Common
{
    /// <summary>
    /// Driver's hands in the cockpit (prefab "effects.cptHand"): shoulder position, steering wheel
    /// centre, tilt (degrees), radius, height and roll, grip girth, and the gear lever position.
    /// </summary>
    public struct CockpitHandsParams
    {
        public Vector3 position;
        public Vector3 swPosition;
        public float swAngle;
        public float swRadius;
        public float swHeight;
        public float swRoll;
        public float girth;
        public Vector3 gbxPosition;
    }
}
