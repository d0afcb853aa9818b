/*
 * Carries one Quest as the payload of this GameEvent, stored by the constructor without
 * validation.
 */
using DB.Progress.Quests;

namespace DB.Events
{
    public class Script_Added : GameEvent
    {
        public readonly Progress.Quests.Quest quest;
        public Script_Added(Progress.Quests.Quest quest)
        {
            this.quest = quest;
        }
    }
}
