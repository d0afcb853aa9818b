/*
 * Hidden quest that completes once both the boss track and the ladder of the region with id 1 are
 * finished, keeping each as a saved flag. Init seeds the flags from the region's current state, so
 * a region already finished completes the quest at once. The ladder and boss handlers set the
 * flags when the next stage is already complete. Along the way, certain ladder steps and boss
 * progress values add follow-up quests and, at ladder step 9, a car shop offer whose preview waits
 * for the city map.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DB.Activty;
using DB.Events;
using DB.GUI;
using DB.PremiumShop.Actions;
using DB.Environments;
using LanteTra.Common;
using UnityEngine;
namespace DB.Progress.Quests.Region_2
{
    public class Region_2_Scenario: HiddenQuest
    {
		/// <summary>
		/// сохраняется
		/// </summary>
		bool bossComplited;
		/// <summary>
		/// сохраняется
		/// </summary>
		bool ladderComplited;

		/// <summary>
		/// Bit values so types can be combined, e.g. ladder | boss = 0x5.
		/// </summary>
		[Flags]
		public enum ActivityType
		{
			nothing = 0,
			ladder = 0x1,
			random = 0x2,
			boss = 0x4,
			events = 0x8
		}

        public Region_2_Scenario():base(QuestID.region_2_Scenario)
		{
		}

		public override void AfterCreate ()
		{
			base.AfterCreate();
		}

		public override void Init()
		{
			base.Init();

			Manager.onLadderStepComplited += LadderStepComplited;
			Manager.onBossComplited += BossComplited;

			Region r = Region.Get(1);
			// Flags are only raised here, never cleared, so values restored by ParceJSON stay
			// true.
			if (r.bossActivity.complited)
			{
				bossComplited = true;
			}
			if (r.ladderActivity.complited)
			{
				ladderComplited = true;
			}

			CheckComplitedState();
		}

		void LadderStepComplited(Region_LadderStep_Complited evnt)
		{
			if (evnt.region.id != 1) //только для 2-го реиона
				return;
			switch(evnt.complited.currentStep)
			{
			case 4:
				Quest.AddQuest(QuestID.region_2_Perfectionist);
				break;
			case 8:
				// Reaction is offered from ladder step 8 and from boss progress 3; both paths
				// check CheckCreateAllowed first.
				if (Quest.CheckCreateAllowed(QuestID.region_2_Reaction))
					Quest.AddQuest(QuestID.region_2_Reaction);
				break;
			case 9:
				ShopAction shopAction = ShopAction.Create(ShopActionID.cars_NSX);
				ShopAction.AddAction(shopAction);
				
				// Added here and removed by the handler itself on the first map activation, so the
				// preview is scheduled once.
				Manager.onEnvironmentStateChanged += CityMapActivated;
				
				Quest.AddQuest(QuestID.region_2_Patience);
				break;
			}

			if (evnt.next.complited)
			{
				ladderComplited = true;
				CheckComplitedState();
			}
		}

		void CityMapActivated(Environment_StateChanged evnt)
		{
			if (evnt.state != LanteTra.Environment_State.activation)
				return;

			Environments.MapViewNew map = evnt.environment as Environments.MapViewNew;
			if (map!=null)
			{
				Manager.onEnvironmentStateChanged -= CityMapActivated;
				
				ShopAction action = ShopAction.GetExisted(ShopActionID.cars_NSX);
				if (action!=null)
				{
					// The preview is deferred through CheckOverlay and skipped if the offer no
					// longer exists.
					DB.GUI.NotificatorBase.CheckOverlay(()=>
					                                    ShopAction.CreatePreviewWindow(action)
					);
				}
			}
		}
		
		void BossComplited(Region_Boss_Complited evnt)
		{
			if (evnt.region.id != 1) //только для 2-го реиона
				return;
			switch(evnt.complitedBoss.progress_current)
			{
			case 3:
				if (Quest.CheckCreateAllowed(QuestID.region_2_Reaction))
					Quest.AddQuest(QuestID.region_2_Reaction);
				break;
			}

			if (evnt.nextBoss.complited)
			{
				bossComplited = true;
				CheckComplitedState();
			}
		}

		void CheckComplitedState()
		{
			if (bossComplited && ladderComplited)
				Complite();
		}

		public override void ParceJSON (Dictionary<string, object> json)
		{
			base.ParceJSON (json);
			// Missing keys read as 0, i.e. false.
			bossComplited = json.GetInt("boss", 0) != 0;
			ladderComplited = json.GetInt("ladder", 0) != 0;
		}

		protected override void ToJSON (StringBuilder stream)
		{
            base.ToJSON (stream);
			// Writes e.g. ,"boss":1,"ladder":0 after the base fields; ParceJSON reads back the
			// same keys.
			stream.Append(",\"boss\":").Append(bossComplited ? 1 : 0);
			stream.Append(",\"ladder\":").Append(ladderComplited ? 1 : 0);
		}

		public override void Complite ()
		{
			base.Complite ();
		}

		protected override void Remove ()
		{
			base.Remove ();
			
			Manager.onLadderStepComplited -= LadderStepComplited;
			Manager.onBossComplited -= BossComplited;
		}
	}
}
