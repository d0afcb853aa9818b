/*
 * Four quest states; complited is 0, so it is the default value.
 */
namespace DB.Progress.Quests
{
    public enum QuestState
    {
        complited,
        finished,
        canceled,
        intProgress
    }
}
