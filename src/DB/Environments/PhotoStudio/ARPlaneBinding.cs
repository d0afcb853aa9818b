/*
 * A struct with one private GameObject field, carHolder; the aliases name Unity types.
 */
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using UnityEngine;

namespace DB.Environments.PhotoStudio
{
    public struct ARPlaneBinding
    {
        GameObject carHolder;
    }
}
