/*
 * Counts, for each reward label, which reward a seed would pick. It uses the same weighted draw
 * over DataRoulette's list as RouletteInterface.CreateRouletteSlots, and each Check call adds one
 * count.
 */
using System;
using System.Collections.Generic;
using DB.Roulette;
using DB.Progress;
using DB.Progress.Rewards;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DB.GUI.Roulette
{
    public class ChancePrize
    {
        public Dictionary<string, int> rouletteChanceList = new Dictionary<string, int>();

		public ChancePrize()
		{
		}

		/// <summary>
		/// Seeds Unity's Random with the seed and restores the previous state at the end, so other
		/// users of Random are unaffected. Weights 5,3,2 give a range of 10; a draw of 6 leaves 1
		/// after the first entry, then -2, so the second entry wins. If every weight is zero,
		/// nothing is counted.
		/// </summary>
		public void Check(int seed)
		{
            DataRoulette dataRoulette = new DataRoulette(seed);
            List<RandomStruct> listStruct = dataRoulette.GenerateRandomReward();
            Random.State newRandState = Random.state;
			Random.InitState(seed);

            int maximumHeadRange = 0;
            for (var i = 0; i < listStruct.Count; i++)
            {
                 maximumHeadRange += listStruct[i].weightWinChance;
            }

            var val = Random.Range(0, maximumHeadRange);
            for (var i = 0; i < listStruct.Count; i++)
            {
                val -= listStruct[i].weightWinChance;
                if (val >= 0) continue;

                var rp = listStruct[i].reward;
                string rpName = rp.hintText + " x" + rp.count;
                if (!rouletteChanceList.ContainsKey(rpName))
                {
                    rouletteChanceList.Add(rpName, 0);
                }

                rouletteChanceList[rpName]++;

                break;
            }

            Random.state = newRandState;
        }
	}
}
