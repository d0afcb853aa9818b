/*
 * Stores one instance of each booster kind in a static array indexed by BoosterId. Load must run
 * first: it creates the array, registers every kind, reads saved counts from an "amount" JSON
 * array by index and builds the tier colour tables. Save writes the array back in the same index
 * order. Increment and Decrement report the new count to Manager, while AddBooster changes the
 * count silently. In a race, BindToPlayer logs a usage metric and tells Manager; subclasses then
 * subscribe to race-member events such as heating preparation.
 */
namespace DB.Boosters
{
    using DB.Activty;
    using DB.Advertisement;
    using DB.Cars;
    using DB.Events;
    using DB.GUI;
    using DB.Progress.Rewards;
    using DB.Race;
    using LanteTra;
    using LanteTra.Common;
    using LanteTra.UI;
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;

    /// <summary>
    /// Result of an availability check. When available is false, reason holds a localized message.
    /// </summary>
    public struct BoosterAvailable
    {
        public bool available;
        public string reason;
        public BoosterAvailable(bool available, string reason = null)
        {
            this.available = available;
            this.reason = reason;
        }
    }

    public struct BoosterRecipeMaterial
    {
        public BoosterId id;
        public int count;
        public BoosterRecipeMaterial(BoosterId id, int count)
        {
            this.id = id;
            this.count = count;
        }
    }

    /// <summary>
    /// Crafting cost: silver plus a list of material boosters with counts. The constructor sets
    /// available to true, while a default-constructed recipe leaves it false.
    /// </summary>
    public struct BoosterRecipe
    {
        public bool available;
        public BoosterRecipeMaterial[] material;
        public int silver;
        public BoosterRecipe(int silver, params BoosterRecipeMaterial[] materials)
        {
            this.available = true;
            this.material = materials;
            this.silver = silver;
        }
    }

    public abstract class Booster
    {
        public readonly BoosterId id;
        public readonly BoosterTarget target;
        public readonly CardsTier tier;
        public int _count;
        private static Booster[] storage;
        protected BoosterRecipe _recipe;
        /// <summary>
        /// The storage array has 0x29 = 41 slots, so index 40 is the last valid id.
        /// </summary>
        public const int maxIndex = 40;
        /// <summary>
        /// Four colours per tier, set in Load. They are null until then.
        /// </summary>
        public static Color[] blotColor_none = null;
        public static Color[] blotColor_normal = null;
        public static Color[] blotColor_special = null;
        public static Color[] blotColor_legendary = null;

        protected Booster(BoosterId id, BoosterTarget target, CardsTier tier)
        {
            this.id = id;
            this.target = target;
            this.tier = tier;
            // Every booster starts with a recipe that is not available; craftable tiers replace it
            // in their constructor.
            this._recipe = new BoosterRecipe();
            this._recipe.available = false;
        }

        public int count
        {
            get
            {
                return this._count;
            }
        }

        public void Decrement(int count = 1)
        {
            this._count -= count;
            Manager.Booster_CountChanged(this, this._count);
        }

        /// <summary>
        /// Valid only after Load. Returns null for an id with no registered booster.
        /// </summary>
        public static Booster GetBooster(BoosterId id)
        {
            return storage[(int) id];
        }

        /// <summary>
        /// With allowEmpty false, boosters whose count is zero or less are left out. The initial
        /// capacity 0x19 is 25.
        /// </summary>
        public static List<Booster> GetFiltred(BoosterTarget target, bool allowEmpty)
        {
            List<Booster> list = new List<Booster>(0x19);
            for (int i = 0; i < storage.Length; i++)
            {
                Booster item = storage[i];
                if ((item != null) && (item.target == target))
                {
                    if (allowEmpty || (item.count > 0))
                    {
                        list.Add(item);
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Matches by tier only, with no count filter.
        /// </summary>
        public static List<Booster> GetFiltred(CardsTier tier)
        {
            List<Booster> list = new List<Booster>(0x19);
            for (int i = 0; i < storage.Length; i++)
            {
                Booster item = storage[i];
                if ((item != null) && (item.tier == tier))
                {
                    list.Add(item);
                }
            }
            return list;
        }

       /// <summary>
       /// Registers 20 boosters. Each is stored at its own id and also listed under its tier.
       /// </summary>
       private static void InitBoosters()
 {
     RegisterBooster(new Car_Preheat_T1());
     RegisterBooster(new Car_Preheat_T2());
     RegisterBooster(new Car_Preheat_T3());
     RegisterBooster(new Car_SportFuel_T1());
     RegisterBooster(new Car_SportFuel_T2());
     RegisterBooster(new Car_SportFuel_T3());
     RegisterBooster(new Car_Nitro_Capacity_T1());
     RegisterBooster(new Car_Nitro_Capacity_T2());
     RegisterBooster(new Car_Nitro_Capacity_T3());
     RegisterBooster(new Pers_Shifting_T1());
     RegisterBooster(new Pers_Shifting_T2());
     RegisterBooster(new Pers_Shifting_T3());
     RegisterBooster(new Pers_Reaction_T1());
     RegisterBooster(new Pers_Reaction_T2());
     RegisterBooster(new Pers_Reaction_T3());
     RegisterBooster(new Economy_Card_Open_T1());
     RegisterBooster(new Economy_Card_Open_T2());
     RegisterBooster(new Economy_Sponsor());
     RegisterBooster(new Economy_Reward_Processing_T1());
     RegisterBooster(new Economy_Reward_Processing_T2());
 }
        public static void Load(Dictionary<string, object> root)
        {
           // A fresh 41-slot array is created before registration, so each Load replaces every
           // instance.
           storage = new Booster[0x29];
           InitBoosters();
           List<object> list = root.GetArray("amount", 1);
           for (int i = 0; i < list.Count; i++)
           {
              // Saved counts map by position to BoosterId. Positions with no registered booster
              // are skipped.
              if (storage[i] != null)
          storage[i]._count = list.GetInt(i, 0);
           }
           // In each tier table the first two colours are light shades and the last two are darker
           // shades of the same hue.
           blotColor_none = new Color[] { new Color(0.5f, 0.5f, 0.5f), new Color(0.5f, 0.5f, 0.5f), new Color(0.5f, 0.5f, 0.5f), new Color(0.5f, 0.5f, 0.5f) };
           blotColor_normal = new Color[] { new Color(0.576f, 0.854f, 0.968f), new Color(0.576f, 0.854f, 0.968f), new Color(0.019f, 0.239f, 0.415f), new Color(0.019f, 0.239f, 0.415f) };
           blotColor_special = new Color[] { new Color(0.98f, 0.686f, 0.36f), new Color(0.98f, 0.686f, 0.36f), new Color(0.615f, 0.576f, 0.062f), new Color(0.615f, 0.576f, 0.062f) };
           blotColor_legendary = new Color[] { new Color(0.686f, 0.337f, 0.89f), new Color(0.686f, 0.337f, 0.89f), new Color(0.364f, 0.082f, 0.509f), new Color(0.364f, 0.082f, 0.509f) };
        }

        public void Increment(int count)
        {
            this._count += count;
            Manager.Booster_CountChanged(this, this._count);
        }

        public static void AddBooster(BoosterId id, int amount)
        {
            // Unlike Increment, no count-change notice is sent to Manager.
            storage[(int)id]._count += amount;
        }

        public virtual void BindToPlayer(RaceMember player)
        {
            switch (this.target)
            {
                case BoosterTarget.car:
                    // Logs a nested event of the form car, then tier.N, then booster.N. Other
                    // target kinds log nothing but still reach Manager.Booster_Used.
                    Metrics.LogEvent("boosters.use", new MetricEventParam[] { new MetricEventParam("car", new MetricEventParam[] { new MetricEventParam("tier." + (int)this.tier, new MetricEventParam[] { new MetricEventParam("booster." + (int)this.id, (object)this.id) }) }) });
                    break;

                case BoosterTarget.character:
                    Metrics.LogEvent("boosters.use", new MetricEventParam[] { new MetricEventParam("char", new MetricEventParam[] { new MetricEventParam("tier." + (int)this.tier, new MetricEventParam[] { new MetricEventParam("booster." + (int)this.id, (object)this.id) }) }) });
                    break;
            }
            Manager.Booster_Used(this, player);
        }

        public virtual BoosterAvailable IsAvailable(Car car, Activity activity)
        {
            return new BoosterAvailable(true, null);
        }

        private static void RegisterBooster(Booster booster)
        {
            storage[(int)booster.id] = booster;
            // The per-tier list is created the first time a tier is seen, then the id is appended.
            if (!Boosters.listBoosters.ContainsKey(booster.tier))
            {
                Boosters.listBoosters.Add(booster.tier, new List<BoosterId>());
            }
            Boosters.listBoosters[booster.tier].Add(booster.id);
        }

        public BoosterRecipe recipe
        {
            get
            {
                return this._recipe;
            }
        }

        /// <summary>
        /// Writes {"amount":[...]} with one entry for every slot, and 0 for empty ones. With 41
        /// slots that is 41 numbers, which Load reads back at the same indices.
        /// </summary>
        public static void Save(StringBuilder stream)
        {
            stream.Append('{');
            stream.Append("\"amount\":[");
            for (int i = 0; i < storage.Length; i++)
            {
                if (i != 0)
                {
                    stream.Append(',');
                }
                Booster booster = storage[i];
                if (booster == null)
                {
                    stream.Append('0');
                    continue;
                }
                stream.Append(storage[i]._count);
            }
            stream.Append(']');
            stream.Append('}');
        }
    }

    public class Car_Preheat_T1 : Booster
    {
        public Car_Preheat_T1()
      : base(BoosterId.car_preheat_T1, BoosterTarget.car, CardsTier.normal)
     {
     }

     public override void BindToPlayer(RaceMember player)
     {
        base.BindToPlayer(player);
        // The base call logs the use and informs Manager before the heating hook is added.
        player.onHeatingPreparing += new RaceMember.HeatingPrepareDelegate(this.OnHeatingPreparing);
     }


     /// <summary>
     /// Sets preheat to 0.3 and, 0.75 seconds later, creates a BoosterActivation to show the
     /// booster taking effect.
     /// </summary>
     private void OnHeatingPreparing(ref HeatingParams evnt)
     {
      evnt.preheat = 0.3f;
      new LanteTra.Timer(0.75f, delegate {
          new BoosterActivation(this, true);
        }, "Car_Preheat_T1.OnHeatingPreparing", false, null);
     }
     public override BoosterAvailable IsAvailable(Car car, Activity activity)
     {
        RaceType type = activity.raceDefinition.type;
        // Heating boosters are blocked only for roll-on drag, and the reason string is localized.
        if (type != RaceType.rollon_drag)
        {
            return new BoosterAvailable(true, null);
        }
        return new BoosterAvailable(false, Localization.GetString("boosters.unavailable.heating"));
     }

   }

 public class Car_Preheat_T2 : Booster
    {
        public Car_Preheat_T2()
      : base(BoosterId.car_preheat_T2, BoosterTarget.car, CardsTier.special)
     {
        // Crafting costs 0x1388 = 5000 silver plus three tier-1 preheat boosters.
        this._recipe = new BoosterRecipe(0x1388, new BoosterRecipeMaterial[] { new BoosterRecipeMaterial(BoosterId.car_preheat_T1, 3) });
     }

     public override void BindToPlayer(RaceMember player)
     {
        base.BindToPlayer(player);
        player.onHeatingPreparing += new RaceMember.HeatingPrepareDelegate(this.OnHeatingPreparing);
     }


     private void OnHeatingPreparing(ref HeatingParams evnt)
     {
      // Double the tier-1 preheat, with the same 0.75-second activation delay.
      evnt.preheat = 0.6f;
      new LanteTra.Timer(0.75f, delegate {
          new BoosterActivation(this, true);
        }, "Car_Preheat_T2.OnHeatingPreparing", false, null);
     }

     public override BoosterAvailable IsAvailable(Car car, Activity activity)
     {
        RaceType type = activity.raceDefinition.type;
        if (type != RaceType.rollon_drag)
        {
            return new BoosterAvailable(true, null);
        }
        return new BoosterAvailable(false, Localization.GetString("boosters.unavailable.heating"));
     }

   }

}
