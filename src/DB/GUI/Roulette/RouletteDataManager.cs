/*
 * Static roulette state: chip count, free-roulette cooldown, the current seed and the next seed.
 * It is read from a parsed dictionary and written as a flat JSON object with matching keys.
 * NewSeed promotes the stored next seed and draws a fresh one, and both NewSeed and AddChips
 * persist through GameProgress.Save.
 */
using System.Collections.Generic;
using System.Linq;
using DB.Chest;
using LanteTra.Common;
using UnityEngine;
using UnityEngine.Networking;
using LanteTra.UI;
using DB.Roulette;
using System.Text;
using DB.Activty;
// using DB.Analytics; (no such namespace in this version)
using DB.Progress;
using DB.Progress.Rewards;

namespace DB.GUI.Roulette
{
    public class RouletteDataManager
    {
        public static int freeRouletteCooldown;
        public static int seed;
        private static int nextSeed;
        public static int chips;

        public static void Load(Dictionary<string, object> root)
        {
            chips = DictionaryExtension.GetInt(root, "chips", 0);
            freeRouletteCooldown = DictionaryExtension.GetInt(root, "cooldown", 0);
            // A missing seed is replaced by a random value from 0 up to but not including
            // int.MaxValue.
            seed = DictionaryExtension.GetInt(root, "seed", Random.Range(0, int.MaxValue));
            // The default argument also assigns nextSeed, but the value GetInt returns overwrites
            // it straight away.
            nextSeed = DictionaryExtension.GetInt(root, "nextSeed", nextSeed = Random.Range(0, int.MaxValue));
        }

        /// <summary>
        /// The key names written here must match those Load reads, or the values fall back to their
        /// defaults on the next load.
        /// </summary>
        public static void Save(StringBuilder stream)
        {
            stream.Append('{');

            stream.Append("\"chips\":").Append(chips);
            stream.Append(",\"cooldown\":").Append(freeRouletteCooldown);
            stream.Append(",\"seed\":").Append(seed);
            stream.Append(",\"nextSeed\":").Append(nextSeed);
            
            stream.Append('}');
        }

        public static void NewSeed()
        {
            // Because nextSeed is saved ahead of time, the seed of the following roulette is
            // already fixed when this one starts.
            seed = nextSeed;
            nextSeed = Random.Range(0, int.MaxValue);
            GameProgress.Save();
        }

        public static void AddChips(int chipsDelta)
        {
            // A negative delta spends chips; nothing here keeps the count from going below zero.
            chips += chipsDelta;
            GameProgress.Save();
        }
    }
}
