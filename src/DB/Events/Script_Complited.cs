using DB.Progress.Quests;

namespace DB.Events
{
    /// <summary>
    /// Event carrying the completed quest; the reference is stored unchecked.
    /// </summary>
    public class Script_Complited : Event
    {
        public readonly Quest quest;
        public Script_Complited(Quest quest)
        {
            this.quest = quest;
        }
    }
}
