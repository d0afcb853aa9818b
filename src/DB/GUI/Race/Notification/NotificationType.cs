/*
 * Race notifications are either positive (0) or negative (1).
 */
namespace DB.GUI.Race.Notification
{
    public enum NotificationType
    {
        positive,
        negative
    }
}
