/*
 * A path point made of a position and a forward vector, both Unity Vector3.
 */
using UnityEngine;

namespace DB.Race
{
    public struct PathPoint
    {
        public Vector3 position;
        public Vector3 forward;
    }
}
