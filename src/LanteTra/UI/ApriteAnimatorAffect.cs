/*
 * What a sprite animator affects: none (0) or size (1).
 */
namespace LanteTra.UI
{
    public enum ApriteAnimatorAffect
    {
        none,
        size = 1
    }
}
