/*
 * An additional-type quest that passes true for the base flag, where VisibleQuest passes false.
 */
namespace DB.Progress.Quests {
    public class HiddenQuest : Quest {
        public HiddenQuest(QuestID id) : base(id, QuestType.additional, true) { }
    }
}
