/*
 * Records which cross-promotion apps have had their reward collected, keyed by app id. Load adopts
 * the given JSON object as the table, IsCollected checks for a key, and SetAsCollected adds one.
 * Save writes every key with the value 1, so only the keys carry meaning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace DB.Progress.CrossPromo
{
    public class CrosspromoData
    {
        static Dictionary<string, object> rewardCollected;
        public CrosspromoData()
        {

        }

        public static void Load(Dictionary<string, object> root)
        {
            rewardCollected = root;
        }
        public static void Save(StringBuilder stream)
        {
            // Saving before any Load or SetAsCollected writes an empty object.
            if (rewardCollected == null)
                rewardCollected = new Dictionary<string, object>();

            stream.Append('{');

            bool first = true;

            foreach (var item in rewardCollected)
            {
                if (first)
                    first = false;
                else
                    stream.Append(',');

                stream.Append('\"').Append(item.Key).Append('\"').Append(":1");
            }

            stream.Append('}');
        }

        internal static bool IsCollected(string appID)
        {
            if (rewardCollected == null)
                return false;

            return rewardCollected.ContainsKey(appID);
        }

        internal static void SetAsCollected(string appID)
        {
            if (rewardCollected == null)
                rewardCollected = new Dictionary<string, object>();

            // Dictionary.Add throws if the app id is already present, so marking the same app
            // twice fails.
            rewardCollected.Add(appID, 1);
        }
    }
}
