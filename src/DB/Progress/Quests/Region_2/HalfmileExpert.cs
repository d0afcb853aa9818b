/*
 * Sets up an important quest with one WinExpert step, limited to half-length races. Finishing it
 * adds two follow-ups, so the chain splits into two branches here. The class has no Complite, Init
 * or Remove overrides, so the base versions apply.
 */
using System;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
// using DB.GUI.Menu.Region; (no such namespace in this version: a DB.GUI.Menu namespace would hide LanteTra.UI.Menu)

namespace DB.Progress.Quests.Region_2
{
    public class HalfmileExpert:VisibleQuest
    {
        public override string iconName { get { return "expert"; } }

        public HalfmileExpert():base(QuestID.region_2_HalfmileExpert,QuestType.important)
        {
            SetName("quest.name.region_2.halfmileExpert");

            SetSteps(new QuestStep[] { new WinExpert(this, QuestStep.RaceLengthFilter.half, 6, 130) });

            SetReward(new ProgressReward[]
               {
                    new Money(5000),
                    new Resources(ResourceID.lubricate,1),
                    new Resources(ResourceID.metall,2)
               });
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
        public override void Finish()
        {
            // Both follow-ups are added after base.Finish, ExpertBoosters first and then
            // PerfectRace.
            base.Finish();
            AddQuest(QuestID.region_2_ExpertBoosters);
            AddQuest(QuestID.region_2_PerfectRace);
        }
    }
}
