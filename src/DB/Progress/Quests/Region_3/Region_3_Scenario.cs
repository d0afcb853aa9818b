/*
 * A hidden quest that watches region 2 and completes itself once both the boss activity and the
 * ladder activity there are done. Init reads the current region state and subscribes to the
 * Manager's ladder and boss events. Remove takes those subscriptions away again. Both completion
 * flags are saved and loaded through the quest's JSON. Reaching ladder step 11 also starts a
 * Corvette shop action, adds the Patience quest, and waits for the next city map activation to
 * show that action's preview.
 */
using System;
using System.Collections.Generic;
using System.Text;
// using DB.Progress.Actions; (no such namespace in this version)
using DB.Activty;
using DB.Activty.Cup;
using DB.Progress.Rewards;
// using DB.Statistic.Circle; (no such namespace in this version)
using UnityEngine;
using LanteTra.Common;
using DB.Logic;
// using DB.Player; (no such namespace in this version)
using LanteTra.UI;
using DB.Monetization;
using DB.Combat;
// using LanteTra.Rewards; (no such namespace in this version)
using DB.Events;
using DB.PremiumShop.Actions;
using DB.Environments;
// using DB.GUI.Menu.Region; (no such namespace in this version: a DB.GUI.Menu namespace would hide LanteTra.UI.Menu)

namespace DB.Progress.Quests.Region_3
{
    public class Region_3_Scenario: HiddenQuest
    {
        /// <summary>
        /// Both flags are only ever set to true here. A true value loaded from JSON or set earlier
        /// is never cleared.
        /// </summary>
        bool bossComplited;
        bool ladderComplited; 

        public Region_3_Scenario() : base(QuestID.region_3_Scenario)
        {
        }

        public override void AfterCreate()
        {
			base.AfterCreate();
        }

        public override void Init()
        {
            base.Init();

            Manager.onLadderStepComplited += LadderStepComplited;
            Manager.onBossComplited += BossComplited;

            // Region 2 is checked here, the same id that both event handlers filter on.
            Region region = Region.Get(2);
            if (region.bossActivity.complited)
            {
                bossComplited = true;
            }
            if (region.ladderActivity.complited)
            {
                ladderComplited = true;
            }

            // Called at the end of Init, so a region that was already finished completes this
            // quest at once. Example: boss done and ladder not done means no Complite call yet; a
            // later ladder event for region 2 with next.complited set then completes it.
            CheckComplitedState();
        }

        void LadderStepComplited(Events.Region_LadderStep_Complited evnt)
        {
            if (evnt.region.id != 2) return;

            // Completion of the ladder is read from the event's next entry, not from the step that
            // was just finished.
            if (evnt.next.complited)
            {
                ladderComplited = true;
                CheckComplitedState();
            } 
            
            int step = evnt.complited.currentStep;
            // Step 11 is compared against the step just completed. Each arrival at that step
            // repeats the shop action, the subscription and AddQuest.
            if (step == 11)
            {
                ShopAction action = ShopAction.Create(ShopActionID.cars_Corvette);
                ShopAction.AddAction(action);

                // The preview is not opened here. It is deferred until the city map environment
                // reports that it is activated.
                Manager.onEnvironmentStateChanged += CityMapActivated;

                AddQuest(QuestID.region_2_Patience);
            }
        }

        void CityMapActivated(Environment_StateChanged evnt)
        {
            if (evnt.state != EnvironmentState.activated) return;

            MapViewNew map = evnt.environment as MapViewNew;
            if (map != null)
            {
                // The handler unsubscribes before doing anything else, so the preview is attempted
                // only on the first city map activation after the trigger.
                Manager.onEnvironmentStateChanged -= CityMapActivated;
                ShopAction action = ShopAction.GetExisted(ShopActionID.cars_Corvette);
                // GetExisted is looked up again at this point. If it returns null, no preview
                // window is shown.
                if (action != null)
                    GUI.NotificatorBase.CheckOverlay(() => ShopAction.CreatePreviewWindow(action));
            }
        }

        void BossComplited(Events.Region_Boss_Complited evnt)
        {
            if (evnt.region.id != 2) return;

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
                Complite();
            }
        }

        public override void ParceJSON(Dictionary<string, object> json)
        {
            base.ParceJSON(json);

            // Any nonzero value reads as true. A missing key falls back to 0, which reads as
            // false.
            bossComplited = json.GetInt("boss", 0) != 0;

            ladderComplited = json.GetInt("ladder", 0) != 0;
        }

        protected override void ToJSON(StringBuilder stream)
        {
            base.ToJSON(stream);

            // Each field is appended with a leading comma right after the base output, written as
            // 1 or 0 so ParceJSON reads it back unchanged.
            stream.Append(",\"boss\":").Append(bossComplited ? 1 : 0);

            stream.Append(",\"ladder\":").Append(ladderComplited ? 1 : 0);
        }

        public override void Complite()
        {
            base.Complite();
        }

        protected override void Remove()
        {
            base.Remove();

            // Unsubscribes the same two handlers that Init subscribed, after the base removal has
            // run.
            Manager.onLadderStepComplited -= LadderStepComplited;
            Manager.onBossComplited -= BossComplited;
        }
    }
}
