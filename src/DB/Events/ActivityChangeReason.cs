/*
 * Two reasons an activity changes: complited (0) or reroll (1).
 */
namespace DB.Events
{
    public enum ActivityChangeReason
    {
        complited,
        reroll
    }
}
