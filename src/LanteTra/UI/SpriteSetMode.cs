/*
 * Sprite set modes: textureOnly (0) or textureAndSize (1).
 */
namespace LanteTra.UI
{
    public enum SpriteSetMode
    {
        textureOnly,
        textureAndSize
    }
}
