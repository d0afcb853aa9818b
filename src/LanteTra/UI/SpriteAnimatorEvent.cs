/*
 * Sprite animator events: ended (0), loop or clipChanged.
 */
namespace LanteTra.UI
{
    public enum SpriteAnimatorEvent
    {
        ended,
        loop,
        clipChanged
    }
}
