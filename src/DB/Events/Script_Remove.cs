/*
 * Carries one Quest as this GameEvent's payload, assigned in the constructor and read-only
 * afterwards.
 */
using DB.Progress.Quests;

namespace DB.Events
{
    public class Script_Remove : GameEvent
    {
        public readonly Progress.Quests.Quest quest;
        public Script_Remove(Progress.Quests.Quest quest)
        {
            this.quest = quest;
        }
    }
}
