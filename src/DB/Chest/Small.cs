/*
 * Defines four small chest tiers, T1 to T4, as Chest subclasses. Each passes ChestType.small and a
 * seed to the base constructor and fills the inherited content min/max pairs. Every tier returns
 * the same opening time, 10_800, and builds its own resource list. No tier sets a legendary
 * booster range above zero. Resource lists grow with tier: T1 has six entries, T2 adds valve,
 * clamp, spring, wire and pipe, T3 adds carbone, and T4 adds titanium.
 */
using Data.ZonesCore;
using DB;
using System.Collections.Generic;
// using Data.Boosters; (no such namespace in this version)

namespace DB.Chest
{
    public class Small_T1 : Chest
    {
        /// <summary>
        /// Lowest tier, and the only one here whose special booster range is 0..0 as well as its
        /// legendary range.
        /// </summary>
        public Small_T1(int seed) : base(ChestType.small, seed)
        {
            chestModel = "small";

            content.goldMin = 1;
            content.goldMax = 3;

            content.silverMin = 2500;
            content.silverMax = 5000;
            
            // In every Small tier, resource_add stays at or below resource_base at both ends, e.g.
            // here 5..23 against 17..37.
            content.resource_add_min = 5;
            content.resource_add_max = 23;
            content.resource_base_min = 17;
            content.resource_base_max = 37;
            
            content.booster_normal_min = 10;
            content.booster_normal_max = 35;
            content.booster_special_min = 0;
            content.booster_special_max = 0;
            content.booster_legenadry_min = 0;
            content.booster_legenadry_max = 0;

            // Collection range 8..16; each higher tier raises the maximum (25, 28, 35).
            content.collection_min = 8; 
            content.collection_max = 16;
        }
        
        /// <summary>
        /// The same value is repeated in all four Small tiers, so changing the small-chest duration
        /// means editing each override.
        /// </summary>
        public override int GetOpeningTime()
        {
            return 10_800;
        }
        
        /// <summary>
        /// T1 uses only the single-number form of ResourceWeightData; from T2 on, plastic, chip,
        /// lubricate and rubber switch to the three-number form.
        /// </summary>
        public override List<ResourceWeightData> GetResourcesList()
        {
            return new List<ResourceWeightData>(10) {
                new (ResourceID.plastic, 100), new (ResourceID.chip, 100), new (ResourceID.lubricate, 25), new (ResourceID.rubber, 25),
                new (ResourceID.bolt, 75), new (ResourceID.cogs, 75),
            };
        }
    }

    public class Small_T2 : Chest
    {
        public Small_T2(int seed) : base(ChestType.small, seed)
        {
            chestModel = "small";

            content.goldMin = 2;
            content.goldMax = 4;

            content.silverMin = 3500;
            content.silverMax = 6000;

            content.resource_add_min = 15;
            content.resource_add_max = 35;
            content.resource_base_min = 25;
            content.resource_base_max = 45;
            
            content.booster_normal_min = 35;
            content.booster_normal_max = 55;
            // T2 and T3 share identical booster ranges; they differ only in gold, silver, resource
            // and collection ranges.
            content.booster_special_min = 18;
            content.booster_special_max = 25;
            content.booster_legenadry_min = 0;
            content.booster_legenadry_max = 0;

            content.collection_min = 11;
            content.collection_max = 25;
        }
        
        public override int GetOpeningTime()
        {
            return 10_800;
        }
        
        public override List<ResourceWeightData> GetResourcesList()
        {
            // Keeps T1's six resources in their three-number form and adds valve, clamp, spring,
            // wire and pipe. Chip uses 250 in its middle number, while plastic uses 200.
            return new List<ResourceWeightData>(10) {
                new (ResourceID.plastic, 2, 200, 100), new (ResourceID.chip, 2, 250, 100), new (ResourceID.lubricate, 2, 70, 35), new (ResourceID.rubber, 3, 70, 35),
                new (ResourceID.valve, 40), new (ResourceID.bolt, 65), new (ResourceID.cogs, 50), new (ResourceID.clamp, 35), new (ResourceID.spring, 40), new (ResourceID.wire, 50), new (ResourceID.pipe, 1, 80, 25),
            };
        }
    }

    public class Small_T3 : Chest
    {
        public Small_T3(int seed) : base(ChestType.small, seed)
        {
            chestModel = "small";

            content.goldMin = 3;
            content.goldMax = 6;

            content.silverMin = 4500;
            content.silverMax = 8000;

            // In this tier resource_add and resource_base both start at 25, so their minimums
            // coincide.
            content.resource_add_min = 25;
            content.resource_add_max = 45;
            content.resource_base_min = 25;
            content.resource_base_max = 65;
            
            content.booster_normal_min = 35;
            content.booster_normal_max = 55;
            content.booster_special_min = 18;
            content.booster_special_max = 25;
            content.booster_legenadry_min = 0;
            content.booster_legenadry_max = 0;

            content.collection_min = 16;
            content.collection_max = 28;
        }
        
        public override int GetOpeningTime()
        {
            return 10_800;
        }
        
        public override List<ResourceWeightData> GetResourcesList()
        {
            // Same as T2's list with carbone (4, 70, 45) inserted after rubber.
            return new List<ResourceWeightData>(10) {
                new (ResourceID.plastic, 2, 200, 100), new (ResourceID.chip, 2, 250, 100), new (ResourceID.lubricate, 2, 70, 35), new (ResourceID.rubber, 3, 70, 35), new (ResourceID.carbone, 4, 70, 45),
                new (ResourceID.valve, 40), new (ResourceID.bolt, 65), new (ResourceID.cogs, 50), new (ResourceID.clamp, 35), new (ResourceID.spring, 40), new (ResourceID.wire, 50), new (ResourceID.pipe, 1, 80, 25),
            };
        }
    }

    public class Small_T4 : Chest
    {
        public Small_T4(int seed) : base(ChestType.small, seed)
        {
            chestModel = "small";

            // Keeps T3's gold minimum of 3 and raises only the maximum, from 6 to 7.
            content.goldMin = 3;
            content.goldMax = 7;

            content.silverMin = 5100;
            content.silverMax = 8400;

            content.resource_add_min = 25;
            content.resource_add_max = 55;
            content.resource_base_min = 35;
            content.resource_base_max = 75;

            
            content.booster_normal_min = 35;
            content.booster_normal_max = 55;
            content.booster_special_min = 18;
            // Among the boosters, only the special range widens over T3 (maximum 31 instead of
            // 25); the normal and legendary ranges are unchanged.
            content.booster_special_max = 31;
            content.booster_legenadry_min = 0;
            content.booster_legenadry_max = 0;

            content.collection_min = 16;
            content.collection_max = 35;
        }
        
        public override int GetOpeningTime()
        {
            return 10_800;
        }
        
        public override List<ResourceWeightData> GetResourcesList()
        {
            // Extends T3's list with titanium (6, 85, 45) and raises carbone from (4, 70, 45) to
            // (6, 80, 45).
            return new List<ResourceWeightData>(10) {
                new (ResourceID.plastic, 2, 200, 100), new (ResourceID.chip, 2, 250, 100), new (ResourceID.lubricate, 2, 70, 35), new (ResourceID.rubber, 3, 70, 35), new (ResourceID.carbone, 6, 80, 45), new (ResourceID.titanium, 6, 85, 45),
                new (ResourceID.valve, 40), new (ResourceID.bolt, 65), new (ResourceID.cogs, 50), new (ResourceID.clamp, 35), new (ResourceID.spring, 40), new (ResourceID.wire, 50), new (ResourceID.pipe, 1, 80, 25),
            };
        }
    }
}
