/*
 * Wraps a single Quest in a GameEvent; the readonly field is fixed once the constructor runs.
 */
using DB.Progress.Quests;

namespace DB.Events
{
    public class Script_Complited : GameEvent
    {
        public readonly Progress.Quests.Quest quest;
        public Script_Complited(Progress.Quests.Quest quest)
        {
            this.quest = quest;
        }
    }
}
