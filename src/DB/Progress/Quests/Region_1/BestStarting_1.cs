/*
 * Defines an important visible quest with a single DragBestStarting step whose completion pays one
 * plastic and two fuel, and whose execution sends the player to the city map.
 */
using UnityEngine;
using System;
using DB.GUI;
using DB.Activty;
// using DB.Facebook; (no such namespace in this version)
using DB.Progress.Collections;
using DB.Progress.Quests.Steps.Race;
// using DB.Activty.Rewards; (no such namespace in this version)

namespace DB.Progress.Quests.Region_1
{
    public class BestStarting_1 : VisibleQuest
    {
        public BestStarting_1 () :  base(QuestID.region_1_BestStarting_1, QuestType.important)
        {
            base.SetName("quest.name.region_1.BestStart_1");

            QuestStep[] steps = new QuestStep[]{
                new DragBestStarting(this, 2, false, 50)
            };
            base.SetSteps(steps);

            ProgressReward[] reward = new ProgressReward[]{
                new Rewards.Resources(ResourceID.plastic, 1),
                new Rewards.Fuel(2)
            };
            base.SetReward(reward);
        }

        public override string iconName  { get { return "race"; } }

        /// <summary>
        /// Starting the quest only switches to the city map; the quest adds no setup of its own
        /// before the step runs.
        /// </summary>
        public override void BeginExecution ()
        {
            base.GoToCitymap();
        }

    }

}
