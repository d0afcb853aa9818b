/*
 * Mesh color modes: dontChange (0, the default), disabled or multiplay.
 */
namespace LanteTra.UI
{
    public enum RMode_MeshColor
    {
        dontChange =0,
        disabled = 1,
        multiplay =2
    }
}
