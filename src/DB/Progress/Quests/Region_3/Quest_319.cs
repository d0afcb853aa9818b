/*
 * Defines an important region 3 quest with one drag race step, rewarding money and fuel. Starting
 * it sends the player to the city map, and finishing it adds quest 320, so the quests run as a
 * chain.
 */
using System.Collections.Generic;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
using UnityEngine;

namespace DB.Progress.Quests.Region_3
{
    public class Quest_319 : VisibleQuest
    {
        public Quest_319() : base(QuestID.region_3_quest_319, QuestType.important)
        {
            SetName("quest.name.region_3.quest_319");

            // The quest has only one step: a DragSpeed race filtered to half race length.
            SetSteps(
                new DragSpeed(this, 52.77778f, 69.44444f, QuestStep.RaceLengthFilter.half, 190)
                    );

            SetReward(
                new Money(11500),
				new Fuel(5)
            );
        }


        #region Basic Quest Definitions


        public override string iconName
        {
            get { return "race"; }
        }


        public override void BeginExecution()
        {
            GoToCitymap();
        }

        public override void Complite()
        {
            base.Complite();
        }

        public override void Finish()
        {
            base.Finish();

            // This runs after base.Finish, so quest 320 is added only once this quest's own finish
            // logic has completed.
            Quest.AddQuest(QuestID.region_3_quest_320);
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }


        #endregion
    }
}
