using DB.Progress.Quests;

namespace DB.Events
{
    /// <summary>
    /// Event carrying the quest being removed; pairs with Script_Added.
    /// </summary>
    public class Script_Remove : Event
    {
        public readonly Quest quest;
        public Script_Remove(Quest quest)
        {
            this.quest = quest;
        }
    }
}
