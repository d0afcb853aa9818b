using UnityEngine;

namespace DB.Cars
{
    /// <summary>
    /// Box on the ground plane that smoke particles collide with: position and size are (x, z).
    /// </summary>
    public struct ParticleCollider
    {
        public Vector2 position;
        public Vector2 size;
    }
}
