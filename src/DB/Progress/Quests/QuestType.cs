/*
 * Quest types at 100, 50 and 10, declared from the highest value down; zero has no member.
 */
namespace DB.Progress.Quests
{
    public enum QuestType
    {
        repeatable = 100,
        important = 50,
        additional = 10
    }
}
