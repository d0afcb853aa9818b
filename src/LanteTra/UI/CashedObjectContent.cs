/*
 * Flag bits for cached content. MeshObject adds three distinct bits, so it equals their OR, while
 * RenderibleObject is the meshRenderer bit alone.
 */
using System;

namespace LanteTra.UI
{
    [Flags]
    public enum CashedObjectContent
    {
        none = 0,
        meshRenderer = 1 << 0,
        meshFilter = 1 << 2,
        mesh =  1 << 3,
        prefab = 1 << 4,

        MeshObject = meshRenderer + meshFilter + mesh,
        RenderibleObject = meshRenderer
    }
}
