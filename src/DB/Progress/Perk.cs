/*
 * Holds the perk catalogue and the player's perk-point economy in static state: a 64-bit learned
 * mask, spent and unspent point counters, and a mask of one-time bonus-point sources. Load must
 * run first. It reads the counters and then rebuilds an id-indexed array and per-tier lists by
 * registering each perk subclass. A perk instance buys itself in TryUpgrade when its tier is
 * unlocked by points already spent and enough unspent points remain; the purchase then raises
 * events and saves. At race start, ApplayRacePerks calls BindToPlayer on every learned perk so
 * that each one can change the player's car or hook events.
 */
using DB.Race;
using System;
using System.Collections.Generic;
using System.Text;
using DB.Progress.Rewards;
using LanteTra.Common;
using UnityEngine;


namespace DB.Progress
{

    /// <summary>
    /// Event payload; note that the constructor takes current points first and used points second,
    /// the reverse of the field order.
    /// </summary>
    public struct PerkPointsState
    {
        public int usedPoints;
        public int currentPoints;

        public PerkPointsState(int current, int used)
        {
            this.usedPoints = used;
            this.currentPoints = current;
        }
    }

    public class Perk
    {
        public readonly PerkID id;
        public readonly PerkTier tier;
        public readonly string icon;

        /// <summary>
        /// Bit i is set when the perk whose id is i has been learned, so ids must fit in 0 to 63.
        /// </summary>
        private static ulong perkState;

        private static int pointsUsed;
        private static int pointsCurrent;
        private static int pointsAdd;
        private static int pointsBought;

        /// <summary>
        /// One bit per AdditionSkillpointsSource, set once that source has paid out its bonus
        /// points.
        /// </summary>
        private static int additionPointsMask;

        /// <summary>
        /// Indexed by perk id and sized 30 in Load, so perk ids must stay below 30.
        /// </summary>
        private static Perk[] perks;

        private static List<Perk> tier_1;
        private static List<Perk> tier_2;
        private static List<Perk> tier_3;
        
#region Perk

        public Perk(PerkID id, PerkTier tier, string icon)
        {
            this.id = id;
            this.tier = tier;
            this.icon = icon;
        }

        public bool learned { get { return IsLearned(id); } }

        public bool available { get { return TierAvailable(tier); } }

        public bool ready { get { return price <= pointsCurrent; } }

        public int price { get { return TierPointsCost(tier); } }

        /// <summary>
        /// Checks run in this order: already learned, tier locked, then too few points. Example: a
        /// tier_2 perk costs 2; with 2 current and 4 used it succeeds and leaves 0 current and 6
        /// used, which still keeps tier_3 locked because it needs 10 used.
        /// </summary>
        public bool TryUpgrade()
        {
            if (this.learned == true) return false;
            if (!this.available) return false;
            if (!this.ready) return false;

            int cost = this.price;
            pointsCurrent -= cost;
            pointsUsed += cost;

            SetLearned(id);

            Events.Manager.Character_PerkLerned(this.id);
            Events.Manager.Character_PerkPointsChanged(new PerkPointsState(pointsCurrent, pointsUsed));
            // Saves right after the points and mask change, so a purchase survives a restart.
            GameProgress.Save();
            return true;
        }


        public virtual void BindToPlayer(Race.Race race, RaceMember player) {}

        public static void ApplayRacePerks(Race.Race race, RaceMember member)
        {
            // Only ids below perks.Length are checked, and each learned bit in that range needs a
            // registered perk in its slot. Binding follows ascending id order.
            for (int i = 0; i < perks.Length; i++)
            {
                if ((perkState & 1uL << i) != 0)
                {
                    perks[i].BindToPlayer(race, member);
                }
            }
        }

#endregion

#region SaveLoad

        public static void Save(StringBuilder stream)
        {
            // The keys written here match the keys Load reads back.
            stream.Append('{');
            stream.Append("\"state\":").Append(perkState);
            stream.Append(",\"pointUsed\":").Append(pointsUsed);
            stream.Append(",\"point\":").Append(pointsCurrent);
            stream.Append(",\"pointAdd\":").Append(pointsAdd);
            stream.Append(",\"pointBought\":").Append(pointsBought);
            stream.Append(",\"addMask\":").Append(additionPointsMask);
            stream.Append('}');
        }

        public static void Load(Dictionary<string, object> json)
        {
            perkState = json.GetInt64("state", 0);
            // When the key is absent, used points default to level - 1 (level 5 gives 4), which
            // counts one spent point for each level after the first.
            pointsUsed = json.GetInt("pointUsed", PlayerState.level - 1);
            pointsCurrent = json.GetInt("point", 0);
            pointsAdd = json.GetInt("pointAdd", 0);
            pointsBought = json.GetInt("pointBought", 0);
            additionPointsMask = json.GetInt("addMask", 0);

            // The array and lists are recreated before registering, so calling Load again rebuilds
            // them instead of adding duplicates.
            perks = new Perk[30];
            tier_1 = new List<Perk>(30);
            tier_2 = new List<Perk>(30);
            tier_3 = new List<Perk>(30);

            RegisterPerk(new Perks.Shifter_T1());
            RegisterPerk(new Perks.ShiftingBonus_T1());
            RegisterPerk(new Perks.HeatMaster());
            RegisterPerk(new Perks.FunnyMan_T1());
            RegisterPerk(new Perks.Adrenalin_T1());
            RegisterPerk(new Perks.BattleArdor_T1());
            RegisterPerk(new Perks.Fuel_Capacity_T1());
            RegisterPerk(new Perks.Fuel_Restore_T1());
            RegisterPerk(new Perks.ExpaBonus_T1());
            RegisterPerk(new Perks.MoneyBonus_T1());

            // 2th Tier
            RegisterPerk(new Perks.Shifter_T2());
            RegisterPerk(new Perks.ShiftingBonus_T2());
            RegisterPerk(new Perks.Fuel_Capacity_T2());
            RegisterPerk(new Perks.Fuel_Restore_T2());
            RegisterPerk(new Perks.ExpaBonus_T2());
            RegisterPerk(new Perks.MoneyBonus_T2());

            // 3th Tier
            RegisterPerk(new Perks.Shifter_T3());
            RegisterPerk(new Perks.ShiftingBonus_T3());
            RegisterPerk(new Perks.Fuel_Capacity_T3());
            RegisterPerk(new Perks.Fuel_Restore_T3());
            RegisterPerk(new Perks.ExpaBonus_T3());
            RegisterPerk(new Perks.MoneyBonus_T3());
        }

        /// <summary>
        /// Edits the raw dictionary before Load reads it. Moving to 1013 zeroes current points,
        /// spent points and the learned mask; other versions leave the data unchanged.
        /// </summary>
        public static void Migration(Dictionary<string, object> json, int toVersion)
        {
            switch (toVersion)
            {
                case 1013:
                    json["point"] = 0;
                    json["state"] = 0;
                    json["pointUsed"] = 0;
                break;
            }
        }

#endregion

#region Progression

        public static bool IsLearned(PerkID id)
        {
            int offset = (int)id;
            return (perkState & 1uL << offset) != 0;
        }

        private static void SetLearned(PerkID id)
        {
            int offset = (int)id;
            // The shift is done on a ulong, so ids from 32 to 63 land in the upper half of the
            // mask.
            perkState = perkState | 1uL << offset;
        }

        public static void AddSkillPoint(int count)
        {
            pointsCurrent += count;
            Events.Manager.Character_PerkPointsChanged(new PerkPointsState(pointsCurrent, pointsUsed));
        }

        public static bool IsAdditionSkillpointEarned(AdditionSkillpointsSource source)
        {
            // The mask is an int, so sources must have values from 0 to 31.
            int mask = 1 << (int)source;
            return (mask & additionPointsMask) != 0;
        }

        public static void AddAdditionSkillPoint(int count, AdditionSkillpointsSource source)
        {
            // Each source pays out at most once; repeat calls for the same source change nothing
            // and raise no event.
            if (!IsAdditionSkillpointEarned(source))
            {
                int mask = 1 << (int)source;
                pointsCurrent += count;
                additionPointsMask = additionPointsMask | mask;
                Events.Manager.Character_PerkPointsChanged(new PerkPointsState(pointsCurrent, pointsUsed));
            }
        }
        #endregion

#region Tier logic


        /// <summary>
        /// Example: with 7 points used, tier_2 needs 4 - 7 = -3 (unlocked) and tier_3 needs 10 - 7
        /// = 3 (locked).
        /// </summary>
        public static bool TierAvailable(PerkTier tier) { return GetNeedUsedPoints(tier) <= 0; }

        /// <summary>
        /// Returns how many more points must be spent before the tier unlocks; zero or a negative
        /// number means it is already unlocked.
        /// </summary>
        public static int GetNeedUsedPoints(PerkTier tier)
        {
            switch (tier)
            {
                case PerkTier.tier_1: return 0;
                case PerkTier.tier_2: return 4 - pointsUsed;
                case PerkTier.tier_3: return 10 - pointsUsed;
            }
            return 0;
        }

        public static int GetAvailablePoints() { return pointsCurrent; }

        public static int GetUsedPoints() { return pointsUsed; }

        public static bool HaveAvailableSkills() { return pointsCurrent > 0; }

        public static int TierPointsCost(PerkTier tier)
        {
            switch (tier)
            {
                case PerkTier.tier_1: return 1;
                case PerkTier.tier_2: return 2;
                case PerkTier.tier_3: return 3;
            }

            // An unknown tier costs 99, so ready stays false unless 99 points are saved up.
            return 99;
        }

#endregion

        private static void RegisterPerk(Perk perk)
        {
            int offset = (int)perk.id;

            // The id is both the array slot and the learned-bit position; a later perk with the
            // same id would replace the earlier one.
            perks[offset] = perk;

            // A perk with any other tier goes into the array only and appears in no tier list.
            switch (perk.tier)
            {
                case PerkTier.tier_1: tier_1.Add(perk); break;
                case PerkTier.tier_2: tier_2.Add(perk); break;
                case PerkTier.tier_3: tier_3.Add(perk); break;
            }
        }

        public static List<Perk> GetByTier(PerkTier tier)
        {
            switch (tier)
            {
                case PerkTier.tier_1: return tier_1;
                case PerkTier.tier_2: return tier_2;
                case PerkTier.tier_3: return tier_3;
            }

            throw new Exception("Untkown perk tier " + tier);
        }
    }
}
