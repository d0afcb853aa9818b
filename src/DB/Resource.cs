/*
 * Holds the static table of game resources: eight base materials and craftable parts, each with a
 * price, an optional open condition and the materials its recipe needs. Load must run first. It
 * fills resourceList, indexed by the ResourceID value, and then restores each stock count and each
 * opened flag from the saved data. Save writes the same two pieces of data back in a JSON-like
 * object. The opened flags are packed one bit per index into openedState and sent as Base64.
 * craftCount and CheckResourcesWithCraft look down the recipe tree to work out how much could be
 * built. AddCount and Decrement change stock, notify Manager and force a save.
 */
using System.Collections.Generic;
using DB.Events;
using DB.Progress;
using DB.Activty;
using LanteTra.Common;
using System;
using System.Text;

namespace DB
{
    public class Resource
    {
        public readonly ResourceID id;
        private int _count;
        private bool _opened;

        public readonly int price;

        /// <summary>
        /// Null for the base materials, which are registered with the id-only constructor. Recipe
        /// code treats null as "cannot be crafted, only collected".
        /// </summary>
        public readonly ResourceNeed[] materials;
        public readonly ResourceOpenCondition condition;

        public static Resource[] resourceList;
        /// <summary>
        /// A bit set with one bit per resource index: byte a / 8, bit a % 8. Ten bytes give 80
        /// bits, which covers all 73 slots.
        /// </summary>
        static byte[] openedState;

        /// <summary>
        /// Load restores counts and flags only for indices below this value, while the arrays have
        /// 73 slots.
        /// </summary>
        public const int maxIndex = 72;

        /// <summary>
        /// A scratch pool of base material stock for CheckResourcesWithCraft. Only the eight base
        /// indices are reset and consumed.
        /// </summary>
        static int[] baseResourceNeed;

        #region Constructor
        public Resource(ResourceID id)
            : this(id, 0, (ResourceNeed[])null) { }

        public Resource(ResourceID id, int price, ResourceOpenCondition condition, params ResourceNeed[] materials)
        {
            this.id = id;
            this.materials = materials;
            this.price = price;
            this.condition = condition;
        }

        /// <summary>
        /// Used for recipes with no open condition; condition keeps its default value.
        /// </summary>
        public Resource(ResourceID id, int price, params ResourceNeed[] materials)
        {
            this.id = id;
            this.materials = materials;
            this.price = price;
        }
        #endregion

        #region Property
        public int count
        {
            get
            {
                return _count;
            }
        }

        public int craftCount
        {
            get
            {
                // Caps how many crafts one recipe can add at 99, even when its materials would
                // allow more.
                int num = 99;

                // A base material, or a recipe not yet opened, adds nothing beyond its own stock.
                if (materials == null || !_opened)
                {
                    num = 0;
                }
                else
                {
                    for (int a = 0; a < materials.Length; a++)
                    {
                        ResourceNeed need = materials[a];
                        // Recursive, so a material that is itself craftable counts its own stock
                        // plus what can be built from its materials. Each material is worked out
                        // separately.
                        int value = GetResource(need.resource).craftCount;
                        // Integer division rounds down. With 5 metall and no bolts, an opened
                        // clamp (1 bolt, 2 metall) gets min(5/1, 5/2) = 2.
                        int v = (value / need.count);
                        if (v < num)
                            num = v;
                    }
                }

                return num + _count;
            }
        }

        public bool opened
        {
            get { return _opened; }
        }

        /// <summary>
        /// Gold it costs to open the recipe before it is found: one gold per started hundred of
        /// the craft price, at least one.
        /// </summary>
        public int blueprintPrice
        {
            // For example, price 1522 gives (1522 + 99) / 100 = 16, and price 100 gives 1.
            get { return price <= 100 ? 1 : (price + 99) / 100; }
        }
        #endregion

        public void OpenRecipe()
        {
            // Only resources with a recipe can be opened; for base materials the call does
            // nothing.
            if (!_opened)
                if (materials != null)
                    _opened = true;
        }

        /// <summary>
        /// count is added as given; negative values lower the stock.
        /// </summary>
        public void AddCount(int count, ResourceSource source = ResourceSource.unknown)
        {
            _count += count;
            // Getting any amount of a craftable resource opens its recipe as a side effect.
            if (!_opened)
                if (materials != null)
                    _opened = true;
            // Listeners are told about the change before the save is forced.
            Manager.Resource_CountChanging(id, count, source);
            GameProgress.ForseSave();
        }

        public static void Load(Dictionary<string, object> root)
        {
            Array values = Enum.GetValues(typeof(ResourceID));
            // Every Load builds the table again from scratch and clears openedState, so flags from
            // an earlier Load do not carry over.
            resourceList = new Resource[73];
            openedState = new byte[10];
            baseResourceNeed = new int[73];

            RegisterResource(ResourceID.metall);
            RegisterResource(ResourceID.chip);
            RegisterResource(ResourceID.aluminium);
            RegisterResource(ResourceID.rubber);
            RegisterResource(ResourceID.carbone);
            RegisterResource(ResourceID.plastic);
            RegisterResource(ResourceID.lubricate);
            RegisterResource(ResourceID.titanium);

            RegisterResource(ResourceID.bolt, 1500, new ResourceOpenCondition(OpenEvent.quest, 1), new ResourceNeed(ResourceID.metall, 1));
            RegisterResource(ResourceID.clamp, 1522, new ResourceOpenCondition(OpenEvent.randomRace, 1), new ResourceNeed(ResourceID.bolt, 1), new ResourceNeed(ResourceID.metall, 2));
            RegisterResource(ResourceID.pipe, 3000, new ResourceOpenCondition(OpenEvent.ladderRace, 1), new ResourceNeed(ResourceID.aluminium, 2));
            RegisterResource(ResourceID.cogs, 2550, new ResourceOpenCondition(OpenEvent.bossRace, 1), new ResourceNeed(ResourceID.metall, 2));
            RegisterResource(ResourceID.wire, 1700, new ResourceOpenCondition(OpenEvent.quest, 1), new ResourceNeed(ResourceID.aluminium, 2), new ResourceNeed(ResourceID.plastic, 1));
            RegisterResource(ResourceID.spring, 1800, new ResourceOpenCondition(OpenEvent.quest, 1), new ResourceNeed(ResourceID.metall, 2));
            RegisterResource(ResourceID.sheave, 2500, new ResourceOpenCondition(OpenEvent.ladderRace, 1), new ResourceNeed(ResourceID.metall, 2));
            RegisterResource(ResourceID.gasket, 2300, new ResourceOpenCondition(OpenEvent.ladderRace, 1), new ResourceNeed(ResourceID.rubber, 2), new ResourceNeed(ResourceID.plastic, 1));
            RegisterResource(ResourceID.belt, 1900, new ResourceOpenCondition(OpenEvent.bossRace, 1), new ResourceNeed(ResourceID.rubber, 2), new ResourceNeed(ResourceID.plastic, 1));
            RegisterResource(ResourceID.oilSeal, 950, new ResourceNeed(ResourceID.rubber, 2), new ResourceNeed(ResourceID.lubricate, 1), new ResourceNeed(ResourceID.spring, 1));

            // niple needs 13 springs per unit, so its craftCount drops quickly as springs run
            // short.
            RegisterResource(ResourceID.niple, 1100, new ResourceNeed(ResourceID.metall, 2), new ResourceNeed(ResourceID.spring, 13));

            RegisterResource(ResourceID.filter, 1250, new ResourceOpenCondition(OpenEvent.quest, 1), new ResourceNeed(ResourceID.plastic, 2));
            RegisterResource(ResourceID.shaft, 900, new ResourceOpenCondition(OpenEvent.quest, 1), new ResourceNeed(ResourceID.metall, 1));

            RegisterResource(ResourceID.linkRod, 3000, new ResourceOpenCondition(OpenEvent.bossRace, 1), new ResourceNeed(ResourceID.metall, 3));
            RegisterResource(ResourceID.rings, 1800, new ResourceOpenCondition(OpenEvent.bossRace, 2), new ResourceNeed(ResourceID.aluminium, 1));
            RegisterResource(ResourceID.lever, 1800, new ResourceOpenCondition(OpenEvent.ladderRace, 1), new ResourceNeed(ResourceID.metall, 2));

            RegisterResource(ResourceID.liner, 2000, new ResourceNeed(ResourceID.metall, 1));

            RegisterResource(ResourceID.springRetainer, 1500, new ResourceOpenCondition(OpenEvent.quest, 1), new ResourceNeed(ResourceID.aluminium, 1));
            RegisterResource(ResourceID.valveHandler, 2300, new ResourceOpenCondition(OpenEvent.ladderRace, 1), new ResourceNeed(ResourceID.metall, 1), new ResourceNeed(ResourceID.plastic, 1));
            RegisterResource(ResourceID.butterflyValve, 1900, new ResourceOpenCondition(OpenEvent.ladderRace, 1), new ResourceNeed(ResourceID.metall, 1), new ResourceNeed(ResourceID.aluminium, 1));

            RegisterResource(ResourceID.spacer, 2700, new ResourceOpenCondition(OpenEvent.quest, 1), new ResourceNeed(ResourceID.metall, 2));

            RegisterResource(ResourceID.connector, 900, new ResourceOpenCondition(OpenEvent.ladderRace, 2), new ResourceNeed(ResourceID.metall, 1), new ResourceNeed(ResourceID.plastic, 1));
            RegisterResource(ResourceID.fuse, 1500, new ResourceOpenCondition(OpenEvent.ladderRace, 1), new ResourceNeed(ResourceID.plastic, 1), new ResourceNeed(ResourceID.aluminium, 1));

            RegisterResource(ResourceID.sphericalRollingJoint, 5200, new ResourceOpenCondition(OpenEvent.ladderRace, 4), new ResourceNeed(ResourceID.metall, 3), new ResourceNeed(ResourceID.lubricate, 1));

            RegisterResource(ResourceID.titaniumTube, 2600, new ResourceOpenCondition(OpenEvent.quest, 4), new ResourceNeed(ResourceID.titanium, 2));
            RegisterResource(ResourceID.trippleLobedHelix, 3700, new ResourceOpenCondition(OpenEvent.quest, 4), new ResourceNeed(ResourceID.titanium, 1), new ResourceNeed(ResourceID.metall, 2));

            RegisterResource(ResourceID.slick, 4500, new ResourceOpenCondition(OpenEvent.bossRace, 4), new ResourceNeed(ResourceID.rubber, 3));
            RegisterResource(ResourceID.primaryPipe, 3500, new ResourceOpenCondition(OpenEvent.ladderRace, 4), new ResourceNeed(ResourceID.metall, 1), new ResourceNeed(ResourceID.pipe, 1));

            RegisterResource(ResourceID.titaniumRocker, 2500, new ResourceOpenCondition(OpenEvent.ladderRace, 4), new ResourceNeed(ResourceID.titanium, 1), new ResourceNeed(ResourceID.bolt, 1));
            RegisterResource(ResourceID.screwRotors, 3000, new ResourceOpenCondition(OpenEvent.ladderRace, 4), new ResourceNeed(ResourceID.titanium, 2), new ResourceNeed(ResourceID.metall, 1));

            RegisterResource(ResourceID.switcher, 2400, new ResourceNeed(ResourceID.plastic, 1), new ResourceNeed(ResourceID.connector, 1));

            RegisterResource(ResourceID.bearing, 3100, new ResourceOpenCondition(OpenEvent.quest, 1), new ResourceNeed(ResourceID.metall, 2), new ResourceNeed(ResourceID.plastic, 1), new ResourceNeed(ResourceID.lubricate, 1));
            RegisterResource(ResourceID.valve, 1600, new ResourceOpenCondition(OpenEvent.randomRace, 2), new ResourceNeed(ResourceID.spring, 1), new ResourceNeed(ResourceID.aluminium, 1));
            RegisterResource(ResourceID.tank, 2300, new ResourceOpenCondition(OpenEvent.randomRace, 1), new ResourceNeed(ResourceID.valveHandler, 1), new ResourceNeed(ResourceID.aluminium, 2));
            RegisterResource(ResourceID.relay, 2200, new ResourceOpenCondition(OpenEvent.ladderRace, 2), new ResourceNeed(ResourceID.chip, 1), new ResourceNeed(ResourceID.aluminium, 1), new ResourceNeed(ResourceID.plastic, 1));
            RegisterResource(ResourceID.impeller, 2500, new ResourceOpenCondition(OpenEvent.randomRace, 1), new ResourceNeed(ResourceID.metall, 1), new ResourceNeed(ResourceID.aluminium, 2), new ResourceNeed(ResourceID.shaft, 1));
            RegisterResource(ResourceID.processor, 3000, new ResourceOpenCondition(OpenEvent.ladderRace, 1), new ResourceNeed(ResourceID.chip, 2), new ResourceNeed(ResourceID.aluminium, 1), new ResourceNeed(ResourceID.plastic, 2));
            RegisterResource(ResourceID.westgate, 3500, new ResourceOpenCondition(OpenEvent.quest, 2), new ResourceNeed(ResourceID.metall, 1), new ResourceNeed(ResourceID.spring, 1), new ResourceNeed(ResourceID.butterflyValve, 1));
            RegisterResource(ResourceID.candle, 2900, new ResourceOpenCondition(OpenEvent.ladderRace, 2), new ResourceNeed(ResourceID.metall, 1), new ResourceNeed(ResourceID.aluminium, 1), new ResourceNeed(ResourceID.plastic, 1));
            // nozzle and airDampher name materials registered further down; the table only stores
            // ids, so order here does not matter for lookups.
            RegisterResource(ResourceID.nozzle, 3500, new ResourceOpenCondition(OpenEvent.ladderRace, 2), new ResourceNeed(ResourceID.aluminium, 1), new ResourceNeed(ResourceID.solenoid, 1), new ResourceNeed(ResourceID.connector, 1));
            RegisterResource(ResourceID.solenoid, 3000, new ResourceOpenCondition(OpenEvent.quest, 2), new ResourceNeed(ResourceID.metall, 1), new ResourceNeed(ResourceID.spring, 1), new ResourceNeed(ResourceID.wire, 1));
            RegisterResource(ResourceID.airDampher, 5000, new ResourceOpenCondition(OpenEvent.quest, 2), new ResourceNeed(ResourceID.aluminium, 3), new ResourceNeed(ResourceID.duster, 1), new ResourceNeed(ResourceID.valve, 1));
            RegisterResource(ResourceID.widthbandLambda, 8000, new ResourceOpenCondition(OpenEvent.ladderRace, 2), new ResourceNeed(ResourceID.aluminium, 2), new ResourceNeed(ResourceID.wire, 1), new ResourceNeed(ResourceID.chip, 2));
            RegisterResource(ResourceID.tube, 1750, new ResourceOpenCondition(OpenEvent.quest, 2), new ResourceNeed(ResourceID.metall, 3));
            RegisterResource(ResourceID.duster, 1500, new ResourceOpenCondition(OpenEvent.ladderRace, 2), new ResourceNeed(ResourceID.spring, 1), new ResourceNeed(ResourceID.rubber, 2));
            RegisterResource(ResourceID.piston, 3500, new ResourceNeed(ResourceID.aluminium, 2), new ResourceNeed(ResourceID.liner, 1), new ResourceNeed(ResourceID.rings, 1));
            RegisterResource(ResourceID.silentblock, 4500, new ResourceNeed(ResourceID.metall, 2), new ResourceNeed(ResourceID.rubber, 1));
            RegisterResource(ResourceID.vBand, 3500, new ResourceNeed(ResourceID.clamp, 1), new ResourceNeed(ResourceID.aluminium, 2));
            RegisterResource(ResourceID.pressureSensor, 4500, new ResourceNeed(ResourceID.chip, 3), new ResourceNeed(ResourceID.plastic, 2), new ResourceNeed(ResourceID.wire, 1), new ResourceNeed(ResourceID.aluminium, 1));
            RegisterResource(ResourceID.tempSensor, 6500, new ResourceNeed(ResourceID.chip, 3), new ResourceNeed(ResourceID.metall, 2), new ResourceNeed(ResourceID.wire, 2));
            RegisterResource(ResourceID.tripoid, 6500, new ResourceNeed(ResourceID.bearing, 3), new ResourceNeed(ResourceID.lubricate, 2), new ResourceNeed(ResourceID.metall, 4));
            RegisterResource(ResourceID.gearwheel, 6500, new ResourceNeed(ResourceID.metall, 2));
            RegisterResource(ResourceID.hightPressurePomp, 7500, new ResourceNeed(ResourceID.impeller, 1), new ResourceNeed(ResourceID.wire, 2), new ResourceNeed(ResourceID.aluminium, 2));
            RegisterResource(ResourceID.planetGear, 5000, new ResourceOpenCondition(OpenEvent.ladderRace, 4), new ResourceNeed(ResourceID.cogs, 2), new ResourceNeed(ResourceID.metall, 2));
            RegisterResource(ResourceID.smallWheel, 4500, new ResourceOpenCondition(OpenEvent.quest, 4), new ResourceNeed(ResourceID.bearing, 1), new ResourceNeed(ResourceID.aluminium, 1), new ResourceNeed(ResourceID.rubber, 1));
            RegisterResource(ResourceID.electroMotor, 8500, new ResourceOpenCondition(OpenEvent.ladderRace, 4), new ResourceNeed(ResourceID.bearing, 2), new ResourceNeed(ResourceID.metall, 2), new ResourceNeed(ResourceID.wire, 3), new ResourceNeed(ResourceID.shaft, 1));
            RegisterResource(ResourceID.titaniumGrid, 5000, new ResourceOpenCondition(OpenEvent.quest, 4), new ResourceNeed(ResourceID.titaniumTube, 4), new ResourceNeed(ResourceID.titanium, 2));
            RegisterResource(ResourceID.hydroValve, 2500, new ResourceOpenCondition(OpenEvent.bossRace, 4), new ResourceNeed(ResourceID.valve, 1), new ResourceNeed(ResourceID.solenoid, 1));
            RegisterResource(ResourceID.monocoque, 8000, new ResourceOpenCondition(OpenEvent.quest, 4), new ResourceNeed(ResourceID.carbone, 4));

            // These four entries need 99 metall each and cost 99999, so craftCount for them is at
            // most metall / 99.
            RegisterResource(ResourceID.electrode, 99999, new ResourceNeed(ResourceID.metall, 99));
            RegisterResource(ResourceID.scheme, 99999, new ResourceNeed(ResourceID.metall, 99));
            RegisterResource(ResourceID.CVjoints, 99999, new ResourceNeed(ResourceID.metall, 99));
            RegisterResource(ResourceID.stabilizerBar, 99999, new ResourceNeed(ResourceID.metall, 99));

            List<object> list_amount = root.GetArray("amount", 1);
            // Missing data leaves openedState all zero, so every resource starts closed.
            string opened = root.GetString("opened", null);
            if (opened != null)
            {
                byte[] openedArray = Convert.FromBase64String(opened);
                
                int len = openedArray.Length;
                // Copies no more than openedState holds. A shorter saved array leaves the higher
                // bits at zero.
                for (int a = 0; a < len && a < openedState.Length; a ++)
                    openedState[a] = openedArray[a];
            }
            for (int a = 0; a < maxIndex; a++)
            {
                var res = resourceList[a];
                // Empty slots have no Resource and are skipped, but their stored amount is ignored
                // too.
                if (res != null)
                {
                    res._count = list_amount.GetInt(a, 0);
                    int index = (a / 8);
                    int bitMask = a % 8;
                    // Index 19, for example, reads byte 2 with mask 1 << 3 = 8. This can also mark
                    // a base material as opened if its bit was stored.
                    res._opened = (openedState[index] & 1 << bitMask) != 0;
                }
            }


        }

        internal static void Init()
        {
            // Must run after Load, because Load overwrites _opened from the saved bits.
            Resource solenoid = GetResource(ResourceID.solenoid);
            if (solenoid != null)
            {
                if (!solenoid.opened)
                {
                    // Opens the solenoid recipe once three or more regions are open, even if it
                    // was never found.
                    if (Region.regionsOpened >= 3)
                        solenoid._opened = true;
                }
            }
            
        }

        static void RegisterResource(ResourceID id)
        {
            // The cast to int means a ResourceID value of 73 or more would fall outside the
            // 73-slot table.
            resourceList[(int)id] = new Resource(id);
        }

        static void RegisterResource(ResourceID id, int price, ResourceOpenCondition condition, params ResourceNeed[] materials)
        {
            resourceList[(int)id] = new Resource(id, price, condition, materials);
        }

        [Obsolete("Надо заполнить")]
        private static void RegisterResource(ResourceID id, int price, params ResourceNeed[] materials)
        {
            resourceList[(int)id] = new Resource(id, price, materials);
        }

        public static Resource GetResource(ResourceID resource)
        {
            return resourceList[(int)resource];
        }

        public static void OpenResource(ResourceID resource)
        {
            Resource res = resourceList[(int)resource];
            if (!res._opened)
                if (res.materials != null)
                    res._opened = true;
        }

        #region CheckResource

        /// <summary>
        /// The four needs share one pool of base materials, so a later need only sees what the
        /// earlier ones left. An id of none skips that slot.
        /// </summary>
        public static bool CheckResourcesWithCraft(ResourceNeed needs1, ResourceNeed needs2, ResourceNeed needs3, ResourceNeed needs4)
        {

            // Reset the pool to the current stock before each check.
            baseResourceNeed[(int)ResourceID.metall] = GetResource(ResourceID.metall).count;
            // The pool is changed during the check and not restored on failure; the reset here is
            // what makes each call start clean.
            baseResourceNeed[(int)ResourceID.titanium] = GetResource(ResourceID.titanium).count;
            baseResourceNeed[(int)ResourceID.aluminium] = GetResource(ResourceID.aluminium).count;
            baseResourceNeed[(int)ResourceID.plastic] = GetResource(ResourceID.plastic).count;
            baseResourceNeed[(int)ResourceID.lubricate] = GetResource(ResourceID.lubricate).count;
            baseResourceNeed[(int)ResourceID.rubber] = GetResource(ResourceID.rubber).count;
            baseResourceNeed[(int)ResourceID.chip] = GetResource(ResourceID.chip).count;
            baseResourceNeed[(int)ResourceID.carbone] = GetResource(ResourceID.carbone).count;

            if (needs1.resource != ResourceID.none)
                if (!CheckResourceWithCraft(needs1.resource, needs1.count))
                    return false;

            if (needs2.resource != ResourceID.none)
                if (!CheckResourceWithCraft(needs2.resource, needs2.count))
                    return false;

            if (needs3.resource != ResourceID.none)
                if (!CheckResourceWithCraft(needs3.resource, needs3.count))
                    return false;

            if (needs4.resource != ResourceID.none)
                if (!CheckResourceWithCraft(needs4.resource, needs4.count))
                    return false;

            return true;
        }

        /// <summary>
        /// Returns false as soon as any base material in the pool goes below zero or a needed
        /// recipe is closed.
        /// </summary>
        private static bool CheckResourceWithCraft(ResourceID needId, int count)
        {
            var res = GetResource(needId);
            int index = (int)res.id;
            // A base material takes count straight from the pool; for example, 6 metall against a
            // pool of 5 leaves -1 and fails.
            if (res.materials == null)
            {
                baseResourceNeed[index] -= count;
                return baseResourceNeed[index] >= 0;
            }
            // Stock on hand is used first, and only the shortfall is crafted. Needing 3 clamps
            // with 1 held leaves 2 to craft: 2 bolts and 4 metall. With no bolts held, those 2
            // bolts take 2 more metall, for 6 metall in all.
            int needCount = count - res.count;
            if (needCount > 0)
            {
                // A shortfall can only be covered by an opened recipe.
                if(!res._opened)
                    return false;

                if (res.materials == null)
                {
                    baseResourceNeed[index] -= needCount;
                    if (baseResourceNeed[index] < 0)
                        return false;
                }
                else
                {
                    foreach (var material in res.materials)
                    {
                        // Each material's need is multiplied by the shortfall and checked down the
                        // tree in the same way.
                        if (!CheckResourceWithCraft(material.resource, material.count * needCount))
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Compares the plain stock only, with no crafting. An id of none always passes.
        /// </summary>
        public static bool CheckResource(ResourceNeed info)
        {
            if (info.resource != ResourceID.none)
            {
                Resource res = resourceList[(int)info.resource];
                if (info.count > res._count)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Subtracts the stock as given; a passing CheckResource for the same need keeps the count
        /// from going below zero.
        /// </summary>
        public static void Decrement(ResourceNeed info)
        {
            if (info.resource != ResourceID.none)
            {
                Resource res = resourceList[(int)info.resource];
                res._count -= info.count;
                Manager.Resource_CountChanging(info.resource, -info.count, ResourceSource.unknown);
                GameProgress.ForseSave();
            }
        }
        #endregion

        public static void Save(StringBuilder stream)
        {
            // Rebuilt from the live flags every time, so the saved bits always match the current
            // table.
            for (int a = 0; a < openedState.Length; a ++)
                openedState[a] = 0;

            stream.Append('{');

            #region Amount
            stream.Append("\"amount\":[");
            // Writes one entry for each of the 73 slots, with 0 for empty ones, so the array
            // position stays equal to the ResourceID value that Load reads back.
            for (int a = 0; a < resourceList.Length; a++)
            {
                if (a != 0)
                    stream.Append(',');

                Resource res = resourceList[a];
                if (res != null)
                {
                    stream.Append(res.count);

                    int index = (a / 8);
                    int bitMask = a % 8;
                    if (res._opened)
                        openedState[index] |= (byte)(1 << bitMask);
                }
                else
                    stream.Append('0');
            }
            stream.Append("]");
            #endregion

            #region Opened
            // Base64 keeps the byte array inside a quoted string; Load reverses it with
            // Convert.FromBase64String.
            stream.Append(",\"opened\":\"").Append(Convert.ToBase64String(openedState)).Append('\"');
            #endregion

            stream.Append('}');
        }
    }
}
