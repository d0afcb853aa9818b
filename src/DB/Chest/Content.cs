/*
 * Holds a min and a max for each part of a chest's content: gold, silver, added and base
 * resources, three booster tiers, and collection items. Each part has its own pair of int fields.
 */
namespace DB.Chest
{
    public struct Content
    {
        public int goldMin;
        public int goldMax;
        public int silverMin;
        public int silverMax;
        public int resource_add_min;
        public int resource_add_max;
        public int resource_base_min;
        public int resource_base_max;
        public int booster_normal_min;
        public int booster_normal_max;
        public int booster_special_min;
        public int booster_special_max;
        public int booster_legenadry_min;
        public int booster_legenadry_max;
        public int collection_min;
        public int collection_max;
    }
}
