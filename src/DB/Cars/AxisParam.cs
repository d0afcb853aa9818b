using UnityEngine;

namespace DB.Cars
{
    /// <summary>
    /// Axle placement from the prefab data: basePoint is (forward, up) of the axle centre, width is
    /// the half track (distance from the centre to each wheel).
    /// </summary>
    public struct AxisParam
    {
        public Vector2 basePoint;
        public float width;
    }
}
