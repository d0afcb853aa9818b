/*
 * A hidden quest that completes itself once both the boss activity and the ladder activity of the
 * region returned by Region.Get(3) are completed. Init subscribes to the ladder-step and boss
 * events and seeds two flags from the region's current state, so progress made before Init still
 * counts, and Remove unsubscribes. The event handlers only ever set a flag to true, and
 * CheckComplitedState calls Complite whenever both flags are true. The flags round-trip through
 * ParceJSON and ToJSON as 0/1 fields named boss and ladder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanteTra.Common;


namespace DB.Progress.Quests.Region_4
{
    public class Region_4_Scenario : HiddenQuest
    {
        /// <summary>
        /// Both flags start false; saved state loaded by ParceJSON or the region check in Init can
        /// set them.
        /// </summary>
        bool bossComplited = false, ladderComplited = false;
        public Region_4_Scenario() : base(QuestID.region_4_Scenario)
        {
            
        }

        public override void AfterCreate()
        {
            base.AfterCreate();
        }

        public override void Init()
        {
            base.Init();
            DB.Events.Manager.onLadderStepComplited += LadderStepComplited;
            DB.Events.Manager.onBossComplited += BossComplited;
            DB.Activty.Region region = DB.Activty.Region.Get(3);
            if (region.bossActivity.complited)
            {
                bossComplited = true;
            }
            if (region.ladderActivity.complited)
            {
                ladderComplited = true;
            }
            // Checking here means a region already finished on both counts completes the quest
            // directly from Init, before any event arrives.
            CheckComplitedState();
        }

        void LadderStepComplited(DB.Events.Region_LadderStep_Complited evnt)
        {
            // Only the event's next step matters; a ladder event whose next step is not completed
            // leaves the flag unchanged.
            if (evnt.next.complited)
            {
                ladderComplited = true;
                CheckComplitedState();
            }
        }

        void BossComplited(DB.Events.Region_Boss_Complited evnt)
        {
            if (evnt.nextBoss.complited)
            {
                bossComplited = true;
                CheckComplitedState();
            }
        }

        void CheckComplitedState()
        {
            if (bossComplited && ladderComplited)
            {
                this.Complite();
            }
        }
        public override void ParceJSON(Dictionary<string, object> json)
        {
            base.ParceJSON(json);
            // Any nonzero stored value reads as true, and a missing key defaults to 0 and so reads
            // as false.
            bossComplited = json.GetInt("boss",0)==0?false:true;
            ladderComplited = json.GetInt("ladder", 0) == 0 ? false : true;
        }

        protected override void ToJSON(StringBuilder stream)
        {
            base.ToJSON(stream);
            // The leading commas continue the field list that base.ToJSON has already started.
            stream.Append(",\"boss\":").Append(bossComplited?1:0);
            stream.Append(",\"ladder\":").Append(ladderComplited?1:0);
        }

        public override void Complite()
        {
            base.Complite();
        }
        protected override void Remove()
        {
            base.Remove();
            // This pairs with the += in Init; without it, the event manager would keep invoking
            // these handlers on a removed quest.
            DB.Events.Manager.onLadderStepComplited -= LadderStepComplited;
            DB.Events.Manager.onBossComplited -= BossComplited;
        }
    }
}
