/*
 * Reward that grants a number of boosters of a single id when applied. A static table maps each
 * card tier to its candidate booster ids. AddToRouletteList draws one random id from each tier
 * that has a non-empty list and adds it as a one-booster reward entry with a fixed pair of numbers
 * per tier.
 */
using System;
using System.Collections.Generic;
using DB.Boosters;
using UnityEngine;
using DB.GUI;
using DB.Events;
using DB.Progress.Quests;
using DB.Roulette;
using DB.UI;
using DB.Cooldown;
using LanteTra;
using Random = UnityEngine.Random;

namespace DB.Progress.Rewards
{
    public class Boosters : ProgressReward
    {
        /// <summary>
        /// Static and shared by all instances; AddToRouletteList only reads it.
        /// </summary>
        public static Dictionary<CardsTier, List<BoosterId>> listBoosters = new Dictionary<CardsTier, List<BoosterId>>();
        
        public readonly BoosterId  boosterID;
        
        public Boosters(BoosterId boosterID, int count) : base(count, RewardType.booster)
        {
            this.boosterID = boosterID;
        }

        public override void ApplayReward()
        {
            Booster.AddBooster(boosterID, count);
        }

        /// <summary>
        /// The key uses the enum's numeric value, so an id whose value is 5 looks up
        /// "booster.name.5".
        /// </summary>
        public override string hintText => Localization.GetString($"booster.name.{(int)boosterID}");

        public static void AddToRouletteList(List<RandomStruct> resultList)
        {
            BoosterId boosterId;
            // A tier that is missing or has an empty list adds no entry. Without the Count check,
            // Random.Range(0, 0) would yield index 0 on an empty list.
            if (listBoosters.ContainsKey(CardsTier.normal) && listBoosters[CardsTier.normal].Count != 0)
            {
                // The int overload of Random.Range excludes its upper bound, so a list of 3 ids
                // gives an index of 0, 1 or 2.
                boosterId = listBoosters[CardsTier.normal][Random.Range(0,listBoosters[CardsTier.normal].Count)]; 
                // Normal gets 1400, twice special's 700 and fourteen times legendary's 100.
                resultList.Add(new RandomStruct(new Boosters(boosterId, 1),1400,1400));
            }
            if (listBoosters.ContainsKey(CardsTier.special) && listBoosters[CardsTier.special].Count != 0)
            {
                boosterId = listBoosters[CardsTier.special][Random.Range(0,listBoosters[CardsTier.special].Count)]; 
                resultList.Add(new RandomStruct(new Boosters(boosterId, 1),700,700));
            }
            if (listBoosters.ContainsKey(CardsTier.legendary) && listBoosters[CardsTier.legendary].Count != 0)
            {
                boosterId = listBoosters[CardsTier.legendary][Random.Range(0,listBoosters[CardsTier.legendary].Count)]; 
                resultList.Add(new RandomStruct(new Boosters(boosterId, 1),100,100));
            }
        }
    }
}
