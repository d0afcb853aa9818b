using System;
using System.Collections.Generic;
using System.Text;
using DB.Boosters;
using DB.Progress;
using DB.Progress.Collections;
using DB.Progress.Rewards;
using LanteTra;
using LanteTra.Common;

namespace DB.Chest
{
    /// <summary>
    /// A chest of loot. Each kind and tier (Free_T1, Medium_T3, Shop_Epic_T2...) sets its ranges
    /// in content and its weight lists; CreateContent rolls the rewards from them with the chest's
    /// seed, so the same seed gives the same loot. The static part keeps the player's four storage
    /// slots, the free chest's cooldown and the shop's seed, and is saved with the progress.
    /// </summary>
    public abstract class Chest
    {
        public const int slotsCount = 4;
        /// <summary>
        /// Seconds between two free chests.
        /// </summary>
        public const int freeCooldown = 4 * 3600;
        /// <summary>
        /// Seconds a chest takes to open in a slot, when its kind does not say otherwise.
        /// </summary>
        public const int defaultOpeningTime = 3 * 3600;

        public readonly ChestType type;
        public readonly int seed;
        /// <summary>
        /// The ranges the loot is rolled from; each kind of chest sets them.
        /// </summary>
        public Content content;

        protected Chest(ChestType type, int seed)
        {
            this.type = type;
            this.seed = seed;
            chestModel = "small";
        }

        /// <summary>
        /// Name of the chest's model: models/chest/chest_[chestModel].
        /// </summary>
        public string chestModel { get; protected set; }

        public virtual int GetOpeningTime()
        {
            return defaultOpeningTime;
        }

        /// <summary>
        /// Price in gold in the shop (0: not sold).
        /// </summary>
        public virtual int GetPrice()
        {
            return 0;
        }

        public abstract List<ResourceWeightData> GetResourcesList();

        /// <summary>
        /// Normal boosters the chest may hold, with their weights.
        /// </summary>
        public virtual List<BoosterWeightData> GetBoostersList_T1()
        {
            return new List<BoosterWeightData> {
                new BoosterWeightData(BoosterId.car_preheat_T1, 100),
                new BoosterWeightData(BoosterId.car_sport_fuel_T1, 100),
                new BoosterWeightData(BoosterId.car_nitro_capacity_T1, 100),
                new BoosterWeightData(BoosterId.pers_shifting_T1, 100),
                new BoosterWeightData(BoosterId.pers_reaction_T1, 100),
                new BoosterWeightData(BoosterId.economy_card_T1, 100),
                new BoosterWeightData(BoosterId.economy_reward_processing_T1, 100),
            };
        }

        /// <summary>
        /// Special boosters the chest may hold, with their weights.
        /// </summary>
        public virtual List<BoosterWeightData> GetBoostersList_T2()
        {
            return new List<BoosterWeightData> {
                new BoosterWeightData(BoosterId.car_preheat_T2, 100),
                new BoosterWeightData(BoosterId.car_sport_fuel_T2, 100),
                new BoosterWeightData(BoosterId.car_nitro_capacity_T2, 100),
                new BoosterWeightData(BoosterId.pers_shifting_T2, 100),
                new BoosterWeightData(BoosterId.pers_reaction_T2, 100),
                new BoosterWeightData(BoosterId.economy_card_T2, 100),
                new BoosterWeightData(BoosterId.economy_reward_processing_T2, 100),
            };
        }

        /// <summary>
        /// Legendary boosters the chest may hold, with their weights.
        /// </summary>
        public virtual List<BoosterWeightData> GetBoostersList_T3()
        {
            return new List<BoosterWeightData> {
                new BoosterWeightData(BoosterId.car_preheat_T3, 100),
                new BoosterWeightData(BoosterId.car_sport_fuel_T3, 100),
                new BoosterWeightData(BoosterId.car_nitro_capacity_T3, 100),
                new BoosterWeightData(BoosterId.pers_shifting_T3, 100),
                new BoosterWeightData(BoosterId.pers_reaction_T3, 100),
                new BoosterWeightData(BoosterId.economy_sponsor, 100),
            };
        }

        /// <summary>
        /// Rolls the loot: gold, silver, base materials and parts (by the resource weights),
        /// normal, special and legendary boosters, and collection cards. Each amount is drawn from
        /// its range and spread over the weighted entries; the same seed gives the same list.
        /// </summary>
        public virtual List<ProgressReward> CreateContent()
        {
            System.Random rnd = new System.Random(seed);
            List<ProgressReward> result = new List<ProgressReward>();

            int gold = Roll(rnd, content.goldMin, content.goldMax);
            if (gold > 0) result.Add(new Gold(gold));
            int silver = Roll(rnd, content.silverMin, content.silverMax);
            if (silver > 0) result.Add(new Money(silver));

            List<ResourceWeightData> resources = GetResourcesList();
            List<ResourceWeightData> baseList = resources.FindAll(r => IsBaseMaterial(r.id));
            List<ResourceWeightData> addList = resources.FindAll(r => !IsBaseMaterial(r.id));
            // With no parts in the list, the parts' share goes to the base materials, and so on.
            int baseCount = Roll(rnd, content.resource_base_min, content.resource_base_max);
            int addCount = Roll(rnd, content.resource_add_min, content.resource_add_max);
            if (addList.Count == 0) { baseCount += addCount; addCount = 0; }
            if (baseList.Count == 0) { addCount += baseCount; baseCount = 0; }
            foreach (var pair in Spread(rnd, baseList, baseCount, r => r.id))
                result.Add(new Progress.Rewards.Resources(pair.Key, pair.Value));
            foreach (var pair in Spread(rnd, addList, addCount, r => r.id))
                result.Add(new Progress.Rewards.Resources(pair.Key, pair.Value));

            AddBoosters(result, rnd, GetBoostersList_T1(), Roll(rnd, content.booster_normal_min, content.booster_normal_max));
            AddBoosters(result, rnd, GetBoostersList_T2(), Roll(rnd, content.booster_special_min, content.booster_special_max));
            AddBoosters(result, rnd, GetBoostersList_T3(), Roll(rnd, content.booster_legenadry_min, content.booster_legenadry_max));

            int collection = Roll(rnd, content.collection_min, content.collection_max);
            if (collection > 0)
            {
                CollectionItemID[] items = { CollectionItemID.paints, CollectionItemID.styling, CollectionItemID.wheels };
                result.Add(new CollectionItemCardReward(items[rnd.Next(items.Length)], collection));
            }
            return result;
        }

        static void AddBoosters(List<ProgressReward> result, System.Random rnd, List<BoosterWeightData> list, int count)
        {
            foreach (var pair in Spread(rnd, list, count, b => b.id))
                result.Add(new Progress.Rewards.Boosters(pair.Key, pair.Value));
        }

        static bool IsBaseMaterial(ResourceID id)
        {
            return id >= ResourceID.metall && id <= ResourceID.titanium;
        }

        /// <summary>
        /// A whole number from min to max, both included (0 when max is 0 or below).
        /// </summary>
        static int Roll(System.Random rnd, int min, int max)
        {
            if (max <= 0) return 0;
            if (min > max) min = max;
            return rnd.Next(min, max + 1);
        }

        /// <summary>
        /// Splits count over at most three entries drawn by weight: the first share is the
        /// largest. Entries of weight 0 are never drawn.
        /// </summary>
        static List<KeyValuePair<TKey, int>> Spread<T, TKey>(System.Random rnd, List<T> list, int count, Func<T, TKey> key) where T : IWeightItem
        {
            var result = new List<KeyValuePair<TKey, int>>();
            if (count <= 0 || list == null) return result;
            List<T> pool = list.FindAll(i => i.GetWeight() > 0);
            int parts = Math.Min(Math.Min(3, pool.Count), count);
            int left = count;
            for (int p = 0; p < parts; p++)
            {
                T item = PickWeighted(rnd, pool);
                pool.Remove(item);
                int share = p == parts - 1 ? left : Math.Max(1, (int)(left * (0.5f + 0.2f * (float)rnd.NextDouble())));
                // Each share after this one keeps at least one.
                share = Math.Min(share, left - (parts - 1 - p));
                left -= share;
                result.Add(new KeyValuePair<TKey, int>(key(item), share));
            }
            return result;
        }

        static T PickWeighted<T>(System.Random rnd, List<T> list) where T : IWeightItem
        {
            int total = 0;
            foreach (var item in list) total += item.GetWeight();
            int point = rnd.Next(total);
            foreach (var item in list)
            {
                point -= item.GetWeight();
                if (point < 0) return item;
            }
            return list[list.Count - 1];
        }

        /// <summary>
        /// Opens the chest now: the opening screen shows the loot, the rewards are applied, and
        /// onComplited runs when the player closes it.
        /// </summary>
        public void Open(OpenChestSource source, Action onComplited = null)
        {
            new GUI.Chests.ChestOpening(this, onComplited);
            if (source == OpenChestSource.premShop)
                shopSeed = NewSeed();
            Events.Manager.Chest_Opened(this, source);
            GameProgress.Save();
        }

        #region Static: storage, free chest, shop
        static ChestSlot[] slots;
        static int freeChestTime;
        static bool freeAvailableNotified;
        static int shopSeed;

        static int NewSeed()
        {
            return UnityEngine.Random.Range(0, int.MaxValue);
        }

        /// <summary>
        /// Makes the chest of the given kind and tier (1 to 4). A seed of -1 draws a new one; a
        /// tier of -1 takes the player's current chest tier.
        /// </summary>
        public static Chest Create(ChestType type, int seed, int tier)
        {
            if (seed == -1) seed = NewSeed();
            if (tier == -1) tier = globalChestTier;
            if (tier < 1) tier = 1;
            if (tier > 4) tier = 4;
            switch (type)
            {
                case ChestType.free:
                    switch (tier)
                    {
                        case 1: return new Free_T1(seed);
                        case 2: return new Free_T2(seed);
                        case 3: return new Free_T3(seed);
                        default: return new Free_T4(seed);
                    }
                case ChestType.small:
                    switch (tier)
                    {
                        case 1: return new Small_T1(seed);
                        case 2: return new Small_T2(seed);
                        case 3: return new Small_T3(seed);
                        default: return new Small_T4(seed);
                    }
                case ChestType.medium:
                    switch (tier)
                    {
                        case 1: return new Medium_T1(seed);
                        case 2: return new Medium_T2(seed);
                        case 3: return new Medium_T3(seed);
                        default: return new Medium_T4(seed);
                    }
                case ChestType.huge:
                    switch (tier)
                    {
                        case 1: return new Huge_T1(seed);
                        case 2: return new Huge_T2(seed);
                        case 3: return new Huge_T3(seed);
                        default: return new Huge_T4(seed);
                    }
                case ChestType.shop_epic:
                    switch (tier)
                    {
                        case 1:
                        case 2: return new Shop_Epic_T2(seed);
                        case 3: return new Shop_Epic_T3(seed);
                        default: return new Shop_Epic_T4(seed);
                    }
                case ChestType.shop_legend:
                    switch (tier)
                    {
                        case 1:
                        case 2: return new Shop_Legend_T2(seed);
                        case 3: return new Shop_Legend_T3(seed);
                        default: return new Shop_Legend_T4(seed);
                    }
            }
            return null;
        }

        /// <summary>
        /// The chest tier the player has reached: one per opened region, 1 to 4.
        /// </summary>
        public static int globalChestTier
        {
            get
            {
                int tier = Activty.Region.regionsOpened;
                if (tier < 1) tier = 1;
                if (tier > 4) tier = 4;
                return tier;
            }
        }

        /// <summary>
        /// The seed the shop's chests are shown and sold with; a new one is drawn after a purchase.
        /// </summary>
        public static int GetChestSeed()
        {
            return shopSeed;
        }

        public static ChestSlot GetSlotState(int index)
        {
            return slots[index];
        }

        /// <summary>
        /// Seconds until the free chest can be taken (0: it can now).
        /// </summary>
        public static int GetFreeCooldown()
        {
            int left = freeChestTime - Application.localTime;
            return left > 0 ? left : 0;
        }

        /// <summary>
        /// The free chest was taken: the next one comes after the cooldown.
        /// </summary>
        public static void ResetCooldown()
        {
            freeChestTime = Application.localTime + freeCooldown;
            freeAvailableNotified = false;
            Events.Manager.Chest_FreeChanged(false);
            GameProgress.Save();
        }

        /// <summary>
        /// A slot is free for a chest won in a race.
        /// </summary>
        public static bool AllowRandomLoot()
        {
            foreach (var slot in slots)
                if (slot.state == ChestSlotState.empty)
                    return true;
            return false;
        }

        /// <summary>
        /// No chest is being opened now (one opens at a time).
        /// </summary>
        public static bool OpeningAllow()
        {
            foreach (var slot in slots)
                if (slot.state == ChestSlotState.openning)
                    return false;
            return true;
        }

        /// <summary>
        /// The storage asks for the player: a chest is ready to loot, or one waits while none is
        /// opening.
        /// </summary>
        public static bool ActionAvailable()
        {
            bool opening = false, waiting = false;
            foreach (var slot in slots)
            {
                switch (slot.state)
                {
                    case ChestSlotState.opened: return true;
                    case ChestSlotState.openning: opening = true; break;
                    case ChestSlotState.full: waiting = true; break;
                }
            }
            return waiting && !opening;
        }

        /// <summary>
        /// Puts a chest of the given tier, won in a race, into the first empty slot: mostly a small
        /// one, sometimes medium, rarely huge. Returns it, or null when every slot is taken.
        /// </summary>
        public static Chest AddChestToSlot(int tier)
        {
            foreach (var slot in slots)
            {
                if (slot.state != ChestSlotState.empty) continue;
                int roll = UnityEngine.Random.Range(0, 100);
                ChestType chestType = roll < 70 ? ChestType.small : roll < 95 ? ChestType.medium : ChestType.huge;
                Chest chest = Create(chestType, -1, tier);
                slot.SetChest(chest, tier);
                Events.Manager.Chest_AddedToStorage(chest, slot.index);
                GameProgress.Save();
                return chest;
            }
            return null;
        }

        /// <summary>
        /// Advances the opening timers and tells when the free chest becomes available.
        /// </summary>
        public static void Update()
        {
            if (slots == null) return;
            foreach (var slot in slots)
                slot.Update();
            if (!freeAvailableNotified && GetFreeCooldown() == 0)
            {
                freeAvailableNotified = true;
                Events.Manager.Chest_FreeChanged(true);
            }
        }

        public static void Load(Dictionary<string, object> root)
        {
            List<object> slotsJson = root.GetArray("slots", slotsCount);
            slots = new ChestSlot[slotsCount];
            for (int i = 0; i < slotsCount; i++)
                slots[i] = new ChestSlot(i, slotsJson.GetJSON(i, "{}"));
            freeChestTime = root.GetInt("free", 0);
            freeAvailableNotified = false;
            shopSeed = root.GetInt("seed", -1);
            if (shopSeed < 0) shopSeed = NewSeed();
        }

        public static void Save(StringBuilder stream)
        {
            stream.Append("{\"slots\":[");
            for (int i = 0; i < slots.Length; i++)
            {
                if (i != 0) stream.Append(',');
                slots[i].ToJSON(stream);
            }
            stream.Append("],\"free\":").Append(freeChestTime);
            stream.Append(",\"seed\":").Append(shopSeed);
            stream.Append('}');
        }
        #endregion
    }
}
