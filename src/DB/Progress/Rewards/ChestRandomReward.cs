/*
 * Random chest reward: applying it places a chest of the stored tier into a slot and keeps it in
 * bonusChest, so callers can read the placed chest after ApplayReward returns.
 */
using UnityEngine;
using DB.Progress.Rewards;
using DB.Chest;

namespace DB.Progress.Rewards
{
	public class ChestRandomReward : ProgressReward
	{
		readonly int chestTier;

		public DB.Chest.Chest bonusChest;

		public ChestRandomReward(int count, int chestTier):base(count, RewardType.randomChest)
		{
			this.chestTier = chestTier;
		}

		public override void ApplayReward()
		{
			bonusChest = DB.Chest.Chest.AddChestToSlot(chestTier);
			
			// This check runs after the chest has been placed. When random loot is not allowed,
			// each opened region with an index from 0 to regionsOpened minus one rerolls its
			// random activity reward, and missing regions are skipped.
			if (!DB.Chest.Chest.AllowRandomLoot())
			{
                var regionsOpenCount = Activty.Region.regionsOpened;
				for (int i = 0; i < regionsOpenCount; ++i)
				{
                    var region = Activty.Region.Get(i);
                    if (region != null)
                    {
                        region.RerollRandomActivityReward();
                    }
				}
			}
		}

		public override string hintText
		{
			get
			{
				return LanteTra.Localization.GetString("smallcard.chest");
			}
		}
	}
}
