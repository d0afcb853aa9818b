/*
 * Defines an important, visible region 2 quest with three resource-farming steps (metall,
 * aluminium, rubber) and a reward of 10000 money, shown with the "economic" icon. Starting it
 * sends the player to the city map.
 */
using System;
using System.Collections.Generic;

using LanteTra;
using LanteTra.Common;

using DB.Cargo;
using DB.GUI.PremiumShop;

using DB.Progress.Quests.Steps;
using DB.Progress.Quests.Steps.Resources;

namespace DB.Progress.Quests.Region_2 
{
	public class Collector : VisibleQuest 
	{
		public Collector() : base(QuestID.region_2_Collector, QuestType.important)
		{
			SetName("quest.name.region_2.collector");
			SetSteps(
				new FarmResource(this, ResourceID.metall, 7, 40),
				new FarmResource(this, ResourceID.aluminium, 7, 50),
				new FarmResource(this, ResourceID.rubber, 2, 75)
			);

			SetReward(new Rewards.Money(10000));
		}

		public override string iconName
		{
			get
			{
				return "economic";
			}
		}

		public override void BeginExecution()
		{
			this.GoToCitymap();
		}

		/// <summary>
		/// Complite, Finish, Init and Remove only call the base quest, so its lifecycle is
		/// unchanged.
		/// </summary>
		public override void Complite()
		{
			base.Complite();
		}

		public override void Finish()
		{
			base.Finish();
		}

		public override void Init()
		{
			base.Init();
		}

		protected override void Remove()
		{
			base.Remove();
		}
	}
}
