using DB.Progress.Quests;

namespace DB.Events
{
    /// <summary>
    /// Event carrying the quest just added; pairs with Script_Remove.
    /// </summary>
    public class Script_Added : Event
    {
        public readonly Quest quest;
        public Script_Added(Quest quest)
        {
            this.quest = quest;
        }
    }
}
