/*
 * Two notification button kinds: gold (0) and silver (1).
 */
namespace DB.GUI
{
    public enum NotificationButtonType
    {
        gold,
        silver
    }
}
