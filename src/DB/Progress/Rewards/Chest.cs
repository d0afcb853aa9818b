/*
 * Chest reward: applying it creates a chest of the stored type and opens it at once as a free
 * chest, and its hint is the localized chest name.
 */
using UnityEngine;
using System.Collections.Generic;
using DB.Chest;
using DB.Roulette;

namespace DB.Progress.Rewards
{
	public class Chest : ProgressReward
	{
		public readonly ChestType typeChest;

		public Chest(ChestType typeChest, int count) : base(count, RewardType.chest)
		{
			this.typeChest = typeChest;
		}

		public override void ApplayReward()
		{
            // Only small, medium and huge chests are opened; any other chest type is skipped
            // without effect.
            switch (typeChest)
            {
                case ChestType.small:
                    DB.Chest.Chest.Create(ChestType.small, -1, 1).Open(OpenChestSource.freeChest, null);
                    break;
                case ChestType.medium:
                    DB.Chest.Chest.Create(ChestType.medium, -1, 1).Open(OpenChestSource.freeChest, null);
                    break;
                case ChestType.huge:
                    DB.Chest.Chest.Create(ChestType.huge, -1, 1).Open(OpenChestSource.freeChest, null);
                    break;
                default:
                    break;
            }
        }


		/// <summary>
		/// Only small and medium chests enter the roulette pool; the huge chest is never added
		/// here.
		/// </summary>
		public static void AddToRouletteList(List<RandomStruct> resultList)
		{
			resultList.Add(new RandomStruct(new Chest(ChestType.small, 1), 700, 700));
			resultList.Add(new RandomStruct(new Chest(ChestType.medium, 1), WeightReward.Lerp(700, 100, 0.5f), 25));
		}

		public override string hintText
		{
			get
			{
				switch (typeChest)
				{
					case ChestType.small:
						return LanteTra.Localization.GetString("storage.chests.name.1");
					case ChestType.medium:
						return LanteTra.Localization.GetString("storage.chests.name.2");
					case ChestType.huge:
						return LanteTra.Localization.GetString("storage.chests.name.3");
					default:
						// Chest types without a localized name fall back to the literal text
						// Unknown.
						return "Unknown";
				}
			}
		}
	}
}
