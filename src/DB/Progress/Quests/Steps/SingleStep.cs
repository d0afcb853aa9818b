using System.Collections.Generic;
using System.Text;
using LanteTra.Common;

namespace DB.Progress.Quests.Steps
{
    /// <summary>
    /// A step done by a single action (paint the car, win a tournament...): the deriving step
    /// calls Complited when its event comes. Being complete is saved with the quest.
    /// </summary>
    public abstract class SingleStep : QuestStep
    {
        protected SingleStep(Quest quest, int skipPrice) : base(quest, skipPrice)
        {
        }

        public override string prorgessString
        {
            get { return GetProgressString_Numbers(complited ? 1 : 0, 1); }
        }

        public override void ToJSON(StringBuilder stream)
        {
            stream.Append("\"done\":").Append(complited ? 1 : 0);
        }

        public override void ParceJSON(Dictionary<string, object> json)
        {
            if (json.GetInt("done", 0) != 0)
                Complited(true);
        }
    }
}
