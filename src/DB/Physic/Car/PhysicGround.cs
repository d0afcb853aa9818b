using System.Collections.Generic;
using UnityEngine;

namespace DB.Physic.Car
{
    /// <summary>
    /// A flat rectangle of ground (the physics' plane y = 0) centred at the world origin, e.g. a
    /// plane found by AR: width along x, length along z. Grounds are listed per world until
    /// removed, so the world's cars can be kept on them.
    /// </summary>
    public class PhysicGround
    {
        static readonly Dictionary<World, List<PhysicGround>> grounds = new Dictionary<World, List<PhysicGround>>();

        public readonly float width;
        public readonly float length;
        public readonly World world;
        public bool removed { get; private set; }

        public PhysicGround(float width, float length, World world)
        {
            this.width = width;
            this.length = length;
            this.world = world;

            List<PhysicGround> list;
            if (!grounds.TryGetValue(world, out list))
            {
                list = new List<PhysicGround>(2);
                grounds[world] = list;
            }
            list.Add(this);
        }

        /// <summary>
        /// True when the point lies over this ground (its height is not checked).
        /// </summary>
        public bool Contains(Vector3 point)
        {
            return !removed && Mathf.Abs(point.x) <= width * 0.5f && Mathf.Abs(point.z) <= length * 0.5f;
        }

        /// <summary>
        /// True when the point lies over any ground of the world; a world without grounds is
        /// endless.
        /// </summary>
        public static bool IsOnGround(World world, Vector3 point)
        {
            List<PhysicGround> list;
            if (!grounds.TryGetValue(world, out list) || list.Count == 0)
                return true;
            foreach (var ground in list)
                if (ground.Contains(point))
                    return true;
            return false;
        }

        public void Remove()
        {
            if (removed)
                return;
            removed = true;
            List<PhysicGround> list;
            if (grounds.TryGetValue(world, out list))
            {
                list.Remove(this);
                if (list.Count == 0)
                    grounds.Remove(world);
            }
        }
    }
}
