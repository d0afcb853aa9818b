/*
 * Occurrence weights for roulette rewards. Named tiers give common weight levels, Lerp rounds an
 * interpolation between two ints, and the per-type lookups return a weight for an id. The
 * resource, collection and booster lookups each take the first entry of a predicate dictionary
 * whose key matches the id, with a catch-all entry listed last that returns 0.
 */
using System.Collections.Generic;
using System.Linq;
using DB.Activty;
using DB.Boosters;
using DB.Chest;
using DB.Progress.Collections;

namespace DB.Progress.Rewards
{
    public static class WeightReward
    {
        public static int Lerp(int a, int b, float p)
        {
            // Adding 0.5 before the int cast rounds to nearest for positive results: a=100, b=200,
            // p=0.25 gives 125.5, which becomes 125.
            return (int) (a * (1f - p) + b * p + 0.5);
        }

        public const int often   = 5000;
        public const int normal  = 1400;
        public const int rare    = 700;
        public const int veryRare   = 100;
        public const int extremlyRare   = 25;
        /// <summary>
        /// Every chest type currently maps to 0.
        /// </summary>
        public static int Chest(ChestType type)
        {
            switch (type)
            {
                case ChestType.small:
                    return 0;
                
                case ChestType.medium:
                    return 0;
                
                case ChestType.huge:
                    return 0;
            }
            return 0;
        }

        /// <summary>
        /// The weights are computed once, when the static field is initialized, from resource
        /// counts at that moment; the predicates run on every lookup, so the region and opened
        /// checks use current values. For aluminium a count of 5 gives 250, while carbone only
        /// matches with exactly four regions opened and otherwise falls through to 0.
        /// </summary>
        private static Dictionary<System.Func<int, bool>, int> resourcesSwitch = new Dictionary<System.Func<int, bool>, int>()
        {
            { x => x == (int) ResourceID.carbone && Region.regionsOpened == 4,  Resource.GetResource(ResourceID.carbone).count >= 6 ? 110 : Resource.GetResource(ResourceID.carbone).count >= 3 ? 100 : 80}, 
            { x => x == (int) ResourceID.plastic, Resource.GetResource(ResourceID.plastic).count >= 6 ? 80 : Resource.GetResource(ResourceID.plastic).count >= 3 ? 100 : 110}, 
            { x => x == (int) ResourceID.aluminium, Resource.GetResource(ResourceID.aluminium).count >= 6 ? 200 : Resource.GetResource(ResourceID.aluminium).count >= 4 ? 250 : 300 }, 
            { x => x == (int) ResourceID.lubricate, Resource.GetResource(ResourceID.lubricate).count >= 6 ? 50 : Resource.GetResource(ResourceID.lubricate).count >= 3 ? 70 : 90},
            { x => x == (int) ResourceID.rubber, Resource.GetResource(ResourceID.rubber).count >= 6 ? 50 : Resource.GetResource(ResourceID.rubber).count >= 3 ? 70 : 90 }, 
            { x => x == (int) ResourceID.metall, Resource.GetResource(ResourceID.metall).count >= 6 ? 200 : Resource.GetResource(ResourceID.metall).count >= 4 ? 250 : 300 }, 
            { x => x == (int) ResourceID.chip, Resource.GetResource(ResourceID.chip).count >= 6 ? 30 : Resource.GetResource(ResourceID.chip).count >= 3 ? 40 : 60 }, 
            { x => x == (int) ResourceID.bolt && Resource.GetResource(ResourceID.bolt).opened, Resource.GetResource(ResourceID.bolt).count >= 6 ? 80 : Resource.GetResource(ResourceID.bolt).count >=3 ? 100 : 110 }, 
            { x => x == (int) ResourceID.wire && Resource.GetResource(ResourceID.wire).opened, Resource.GetResource(ResourceID.wire).count >= 6 ? 50 : Resource.GetResource(ResourceID.wire).count >=3 ? 70 : 90 }, 
            { x => x == (int) ResourceID.spring && Resource.GetResource(ResourceID.spring).opened, Resource.GetResource(ResourceID.spring).count >= 6 ? 70 : Resource.GetResource(ResourceID.spring).count >=3 ? 90 : 100}, 
            { x => x == (int) ResourceID.ram, 0 },
            { x => x < (int) ResourceID.end_value, 0 } 
        };
        public static int Resources(ResourceID id)
        {
            // An id at or above end_value matches no predicate, and First then throws
            // InvalidOperationException.
            return resourcesSwitch.First(sw => sw.Key((int)id)).Value;
        }

        private static Dictionary<System.Func<int, bool>, int> collectionsSwitch = new Dictionary<System.Func<int, bool>, int>()
        {
            { x => x == (int)CollectionItemID.GoldBunny,    0 },
            { x => x < (int)CollectionItemID.End,             0 },
        };
        public static int Collections(CollectionItemID id)
        {
            return collectionsSwitch.First(sw => sw.Key((int)id)).Value;
        }

        private static Dictionary<System.Func<int, bool>, int> boostersSwitch = new Dictionary<System.Func<int, bool>, int>()
        {
            { x => x < (int)BoosterId.end_value,    0 },
        };
        public static int Boosters(BoosterId id)
        {
            return boostersSwitch.First(sw => sw.Key((int)id)).Value;
        }
    }
}
