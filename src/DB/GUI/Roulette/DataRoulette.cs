/*
 * Builds the twelve reward slots of a roulette. Each reward type adds weighted candidates to one
 * shared list, which is also passed to a roulette event on Events.Manager, and twelve weighted
 * draws without replacement fill the slots. The draws run with Unity's random generator seeded
 * from the stored seed; the previous random state is restored afterwards so other code's random
 * sequence continues unchanged.
 */
using System.Collections.Generic;
using DB.Progress;
using DB.Progress.Rewards;
using DB.Roulette;
using LanteTra.UI.Lite;
using DB.Events;
using Random = UnityEngine.Random;

namespace DB.GUI.Roulette
{
    public class DataRoulette
    {
        private readonly int seed;

        public DataRoulette(int seed)
        {
            this.seed = seed;
        }

        public List<RandomStruct> GenerateRandomReward()
        {
            var result = new List<RandomStruct>();
            var rewardList = new List<RandomStruct>();

            // Saving the state before InitState lets it be restored after the draws, so seeding
            // here leaves the global sequence as it was.
            var prewState = Random.state;
            Random.InitState(seed);
            
            Resources       .AddToRouletteList(rewardList);
            Money           .AddToRouletteList(rewardList);
            Gold            .AddToRouletteList(rewardList);
            ChipsReward     .AddToRouletteList(rewardList);
            CollectionItemCardReward.AddToRouletteList(rewardList);
            SkillPoints     .AddToRouletteList(rewardList);
            DB.Progress.Rewards.Chest.AddToRouletteList(rewardList);
            Progress.Rewards.Boosters.AddToRouletteList(rewardList);
            Fuel            .AddToRouletteList(rewardList);
            // The event receives the full candidate list before any draw is made.
            Events.Manager.Roulette_IsInitializedList(rewardList);
            
            // RandomItem removes each pick, so the list needs at least twelve candidates; once it
            // is empty, the fallback in RandomItem indexes an empty list.
            for (int i = 0; i < 12; i++)
            {
                result.Add(RandomItem(rewardList));
            }

            Random.state = prewState;
            
            return result;
        }

        /// <summary>
        /// Weighted pick that removes the chosen entry from the list. Weights 3 and 1 give a roll
        /// of 0..3; rolls 0 to 2 land on the first entry and roll 3 on the second, since an entry
        /// is taken when the running value drops below zero.
        /// </summary>
        public RandomStruct RandomItem(List<RandomStruct> rewardList)
        {
            int randomIndex = 0;
            foreach(var item in rewardList)
            {
                randomIndex+=item.weightOccurrence;
            }

            // Random.Range with int arguments excludes the upper bound, so a total weight of 4
            // yields a roll from 0 to 3.
            randomIndex = Random.Range(0, randomIndex);

            for (int i = 0; i < rewardList.Count; i++)
            {
                RandomStruct currentReward = rewardList[i];
                randomIndex -= currentReward.weightOccurrence;

                if (randomIndex < 0)
                {
                    rewardList.RemoveAt(i);
                    return currentReward;
                }
            }

            // Reached only when every remaining weight is zero: the roll is 0, no entry drops
            // below zero, and the first entry is returned without being removed, so it can fill
            // several slots.
            return rewardList[0];
        }
    }
}
