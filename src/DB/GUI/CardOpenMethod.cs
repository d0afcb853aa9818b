/*
 * Three ways to open a card: free (0), gold or video.
 */
namespace DB.GUI
{
    public enum CardOpenMethod
    {
        free,
        gold,
        video
    }
}
