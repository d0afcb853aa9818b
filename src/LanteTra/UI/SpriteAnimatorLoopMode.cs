/*
 * Sprite loop modes: none (0), repeat or pingPong.
 */
namespace LanteTra.UI
{
    public enum SpriteAnimatorLoopMode
    {
        none,
        repeat,
        pingPong
    }
}
