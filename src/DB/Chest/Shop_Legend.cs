/*
 * Defines two shop legendary chest tiers, T3 and T4, as Chest subclasses. Each one passes
 * ChestType.shop_legend and a seed to the base constructor and then fills the inherited content
 * min/max pairs. Each also overrides GetPrice with a fixed value and GetResourcesList with a
 * freshly built list of ResourceWeightData entries. Both tiers use the same chest model, and T4
 * raises most ranges and the price over T3.
 */
using System.Collections.Generic;
using Data.ZonesCore;
// using Gameplay.Utils; (no such namespace in this version)
// using WorldResource; (no such namespace in this version)

namespace DB.Chest
{
    public class Shop_Legend_T3 : Chest
    {
        public Shop_Legend_T3(int seed) : base(ChestType.shop_legend, seed)
        {
            chestModel = "shop_legendary";

            // Gold is pinned to zero at both ends here, unlike the Small tiers, which all set a
            // nonzero gold range.
            content.goldMin = 0;
            content.goldMax = 0;

            content.silverMin = 44000;
            content.silverMax = 73000;

            content.resource_add_min = 308;
            content.resource_add_max = 484;
            content.resource_base_min = 836;
            content.resource_base_max = 1232;

            content.booster_normal_min = 286;
            content.booster_normal_max = 462;
            content.booster_special_min = 176;
            content.booster_special_max = 374;
            content.booster_legenadry_min = 110;
            content.booster_legenadry_max = 198;

            content.collection_min = 330;
            content.collection_max = 522;

        }

        /// <summary>
        /// Fixed price with no use of the seed. These shop tiers override GetPrice, while the Small
        /// tiers override GetOpeningTime instead.
        /// </summary>
        public override int GetPrice()
        {
            return 1600;
        }

        /// <summary>
        /// A new list is built on every call, so a caller that edits the returned list does not
        /// change what later calls return.
        /// </summary>
        public override List<ResourceWeightData> GetResourcesList()
        {
            // Capacity 10 is only the starting size; the list holds 12 entries and grows as they
            // are added. Entries come in two constructor shapes: an id with one number, or an id
            // with three numbers.
            return new List<ResourceWeightData>(10) {
                new (ResourceID.plastic, 2, 200, 100), new (ResourceID.chip, 2, 200, 100), new (ResourceID.carbone, 2, 70, 25), new (ResourceID.lubricate, 2, 70, 25), new (ResourceID.rubber, 3, 70, 40),
                new (ResourceID.valve, 50), new (ResourceID.bolt, 75), new (ResourceID.cogs, 50), new (ResourceID.clamp, 70), new (ResourceID.spring, 60), new (ResourceID.wire, 60), new (ResourceID.pipe, 1, 80, 25),
            };
        }
    }
    
    public class Shop_Legend_T4 : Chest
    {
        /// <summary>
        /// Same chest type and model as T3. The legendary booster range stays at 110..198, and the
        /// other ranges move up.
        /// </summary>
        public Shop_Legend_T4(int seed) : base(ChestType.shop_legend, seed)
        {
            chestModel = "shop_legendary";

            content.goldMin = 0;
            content.goldMax = 0;

            content.silverMin = 48000;
            content.silverMax = 81000;

            content.resource_add_min = 358;
            content.resource_add_max = 534;
            content.resource_base_min = 886;
            content.resource_base_max = 1332;

            content.booster_normal_min = 346;
            content.booster_normal_max = 522;
            content.booster_special_min = 196;
            content.booster_special_max = 414;
            content.booster_legenadry_min = 110;
            content.booster_legenadry_max = 198;

            content.collection_min = 380;
            content.collection_max = 562;

        }

        public override int GetPrice()
        {
            return 1700;
        }

        public override List<ResourceWeightData> GetResourcesList()
        {
            // Differs from T3 by adding titanium and by moving carbone after rubber with larger
            // numbers (5, 70, 40 instead of 2, 70, 25), for 13 entries in all.
            return new List<ResourceWeightData>(10) {
                new (ResourceID.plastic, 2, 200, 100), new (ResourceID.chip, 2, 200, 100), new (ResourceID.lubricate, 2, 70, 25), new (ResourceID.rubber, 3, 70, 40), new (ResourceID.carbone, 5, 70, 40), new (ResourceID.titanium, 5, 85, 40),
                new (ResourceID.valve, 50), new (ResourceID.bolt, 75), new (ResourceID.cogs, 50), new (ResourceID.clamp, 70), new (ResourceID.spring, 60), new (ResourceID.wire, 60), new (ResourceID.pipe, 1, 80, 25),
            };
        }
    }
}
