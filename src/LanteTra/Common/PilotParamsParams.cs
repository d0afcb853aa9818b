using UnityEngine;

namespace LanteTra.Common
{
    /// <summary>
    /// Where the pilot figure sits in the car (prefab "effects.pltShrd").
    /// </summary>
    public struct PilotParamsParams
    {
        public Vector3 position;
    }
}
