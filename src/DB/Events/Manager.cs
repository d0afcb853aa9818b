/*
 * Routes game events from the code that raises them to any number of listeners, through static
 * events grouped by area. Each raising method builds a fresh event object and passes it through
 * Raise, which calls the listeners one by one and returns the same object. Callers such as
 * BeginGame and Environment_Transition can therefore read back what listeners wrote into it.
 * Game-state events are dropped while the static lock is set, from start-up until Unlock; only the
 * two environment events pass the always flag and get through regardless. Lock and Unlock share
 * this one flag, so the last call wins.
 */
using System;
using System.Collections.Generic;
using DB.Activty;
using DB.Boosters;
using DB.Cards;
using DB.Cars;
using DB.Chest;
using DB.GUI.CityMap;
using DB.GUI.Garage;
using DB.Immovables;
using DB.PremiumShop.Actions;
using DB.Progress;
using DB.Progress.Collections;
using DB.Roulette;
using LanteTra;
using Ev = global::DB.Events;
using RaceT = global::DB.Race.Race;
using RaceMemberT = global::DB.Race.RaceMember;
using ProgressStateT = global::DB.Race.ProgressState;
using ChestT = global::DB.Chest.Chest;
using EventActivityT = global::DB.Activty.Events.EventActivity;
using QuestT = global::DB.Progress.Quests.Quest;

namespace DB.Events
{
    /// <summary>
    /// The game's event hub. Listeners subscribe to the static events with += and -=; the game
    /// raises them through the methods below, each of which builds the event object and hands it
    /// to every listener. Game-state events stay silent until the progress is loaded (Unlock);
    /// environment events always pass, as the environment stack runs before any profile is loaded.
    /// </summary>
    public static class Manager
    {
        /// <summary>
        /// Starts true, so nothing but the environment events is delivered before the first Unlock.
        /// </summary>
        static bool locked = true;

        /// <summary>
        /// True once the progress has been parsed and game-state events reach their listeners.
        /// </summary>
        public static bool unlocked
        {
            get { return !locked; }
        }

        /// <summary>
        /// Called when the progress is loaded: from here on game-state events are delivered.
        /// </summary>
        public static void Unlock()
        {
            // From here on every event reaches its listeners until Lock is called again.
            locked = false;
        }

        /// <summary>
        /// Silences game-state events again, e.g. while another profile is parsed.
        /// </summary>
        public static void Lock()
        {
            // Events raised while locked are dropped, not queued, so a listener never sees them
            // after a later Unlock.
            locked = true;
        }

        /// <summary>
        /// Hands the event to every listener. A listener that throws is reported and skipped, so
        /// the others still get the event and the raiser goes on.
        /// </summary>
        static T Raise<T>(Action<T> handlers, T evnt, bool always = false) where T : class
        {
            // With no subscribers, or a game-state event while locked, the object comes back
            // exactly as constructed.
            if (handlers == null || (locked && !always))
                return evnt;
            // GetInvocationList yields each subscriber as its own delegate. Invoking the multicast
            // delegate directly would stop at the first exception and skip the rest. The array is
            // taken before the loop, so a listener that subscribes or unsubscribes during delivery
            // does not change this round.
            foreach (Action<T> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(evnt);
                }
                catch (Exception e)
                {
                    // The exception is logged with its full text and the loop moves on; it never
                    // reaches the raiser.
                    UnityEngine.Debug.LogError("Event " + typeof(T).Name + " listener failed: " + e);
                }
            }
            return evnt;
        }

        #region Common
        /// <summary>
        /// Like every event outside the environment region, these are delivered only after Unlock.
        /// </summary>
        public static event Action<Common_BeginGame> onBeginGame;
        public static event Action<Common_ProgressChanged> onProgressChanged;
        public static event Action<Common_MetadataChanged> onMetadataChanged;
        public static event Action<Common_StatisticChanged> onStatisticChanged;

        /// <summary>
        /// Asks the listeners whether the game may begin as usual; a listener that takes the
        /// start over (a training scenario) cancels it.
        /// </summary>
        public static Common_BeginGame BeginGame()
        {
            // The caller learns of a takeover only through the returned object. While locked, no
            // listener is asked and the object comes back as constructed.
            return Raise(onBeginGame, new Common_BeginGame());
        }

        public static void Progress_Changed(ProgressFlag flag)
        {
            Raise(onProgressChanged, new Common_ProgressChanged(flag));
        }

        public static void Metadata_Changed(MetadataValue value)
        {
            Raise(onMetadataChanged, new Common_MetadataChanged(value));
        }

        public static void Statistic_Changed(StatisticPartition part, StatisticValues value)
        {
            Raise(onStatisticChanged, new Common_StatisticChanged(part, value));
        }
        #endregion

        #region Environment
        /// <summary>
        /// The only events delivered while locked, since both raisers below pass true for always.
        /// </summary>
        public static event Action<Environment_StateChanged> onEnvironmentStateChanged;
        public static event Action<Ev.Environment_Transition> onEnvironmentTransition;

        public static void Environment_StateChanged(LanteTra.Environment environment, Environment_State state)
        {
            Raise(onEnvironmentStateChanged, new Ev.Environment_StateChanged(environment, state), true);
        }

        /// <summary>
        /// Tells the listeners the stack is about to return from one environment to another. They
        /// may replace the target or insert one before it; the caller reads the answer off the
        /// returned transition.
        /// </summary>
        public static Ev.Environment_Transition Environment_Transition(LanteTra.Environment from, LanteTra.Environment to)
        {
            // Listeners edit the object that is returned, so a replaced or inserted target reaches
            // the caller only through this return value.
            return Raise(onEnvironmentTransition, new Ev.Environment_Transition(from, to), true);
        }
        #endregion

        #region Garage and map
        public static event Action<Ev.Garage_ToolkitChanged> onGarageToolkitChanged;
        public static event Action<MapView_RegionPrepareToShow> onMapRegionPrepareToShow;
        public static event Action<MapView_RaceWindowOpened> onMapRaceWindowOpened;

        public static void Garage_ToolkitChanged(Toolkit toolkit)
        {
            Raise(onGarageToolkitChanged, new Ev.Garage_ToolkitChanged(toolkit));
        }

        public static void Map_RegionPrepareToShow(Region region)
        {
            Raise(onMapRegionPrepareToShow, new MapView_RegionPrepareToShow(region));
        }

        public static void Map_RaceWindowOpened(BeginRaceWindow window)
        {
            Raise(onMapRaceWindowOpened, new MapView_RaceWindowOpened(window));
        }
        #endregion

        #region Regions and activities
        /// <summary>
        /// Most of these carry the Region plus the finished activity and the one that follows it;
        /// Region_Open carries only the id.
        /// </summary>
        public static event Action<Region_Opened> onRegionOpened;
        public static event Action<Region_LadderStep_Complited> onLadderStepComplited;
        public static event Action<Region_Boss_Complited> onBossComplited;
        public static event Action<Region_LadderActivityInitialyzing> onLadderActivityInitialyzing;
        public static event Action<Region_RandomActivityInitialyzing> onRandomActivityInitialyzing;
        public static event Action<Region_RandomActivity_Complited> onRandomActivityComplited;
        public static event Action<Region_Event_Complited> onEventActivityComplited;
        public static event Action<Region_Event_Rerolled> onEventActivityRerolled;

        public static void Region_Open(int regionId)
        {
            Raise(onRegionOpened, new Region_Opened(regionId));
        }

        public static void Region_LadderStepComplited(Region region, Activity_Ladder complited, Activity_Ladder next)
        {
            Raise(onLadderStepComplited, new Region_LadderStep_Complited(region, complited, next));
        }

        public static void Region_BossComplited(Region region, Activity_Boss complitedBoss, Activity_Boss nextBoss)
        {
            Raise(onBossComplited, new Region_Boss_Complited(region, complitedBoss, nextBoss));
        }

        public static void Region_LadderActivityInitialyzing(Region region, Activity_Ladder activity)
        {
            Raise(onLadderActivityInitialyzing, new Ev.Region_LadderActivityInitialyzing(region, activity));
        }

        public static void Region_RandomActivityInitialyzing(Region region, Activity_Random activity)
        {
            Raise(onRandomActivityInitialyzing, new Ev.Region_RandomActivityInitialyzing(region, activity));
        }

        public static void Region_RandomActivityComplited(Region region, Activity_Random prew, Activity_Random next)
        {
            Raise(onRandomActivityComplited, new Region_RandomActivity_Complited(region, prew, next));
        }

        public static void Region_EventComplited(Region region, EventActivityT complitedEvent)
        {
            Raise(onEventActivityComplited, new Region_Event_Complited(region, complitedEvent));
        }

        public static void Region_EventRerolled(Region region, EventActivityT prevEvent, EventActivityT nextEvent)
        {
            Raise(onEventActivityRerolled, new Region_Event_Rerolled(region, prevEvent, nextEvent));
        }
        #endregion

        #region Race
        public static event Action<Ev.Race_PlayerPrepare> onRacePlayerPrepare;
        /// <summary>
        /// The field is spelled onRaceBagin while its raiser is Race_Begin; subscribers must use
        /// this spelling.
        /// </summary>
        public static event Action<Ev.Race_Begin> onRaceBagin;
        public static event Action<Race_Ending> onRaceEnded;
        public static event Action<Race_RewardApplay> onRaceRewardApplayed;

        public static void Race_PlayerPrepare(RaceMemberT player, RaceT race)
        {
            Raise(onRacePlayerPrepare, new Ev.Race_PlayerPrepare(player, race));
        }

        public static void Race_Begin(RaceT race)
        {
            Raise(onRaceBagin, new Ev.Race_Begin(race));
        }

        public static void Race_Ended(RaceT race, ProgressStateT state)
        {
            Raise(onRaceEnded, new Race_Ending(race, state));
        }

        public static void Race_RewardApplayed(RaceT race, int silver)
        {
            Raise(onRaceRewardApplayed, new Race_RewardApplay(race, silver));
        }
        #endregion

        #region Resources
        /// <summary>
        /// Two events for the same change, each with its own event type; Resource_CountChanging
        /// raises both.
        /// </summary>
        public static event Action<Ev.Resource_CountChanging> onResource_CountChanged;
        public static event Action<Common_ResourceCountChanging> onResourceCountChanged;
        public static event Action<Resource_FuelSpend> onFuelDecrement;
        public static event Action<BonusCard_Opened> onResource_CardOpened;
        public static event Action<Collection_ItemsContChange> onCollection_ItemCountChange;

        /// <summary>
        /// A craft resource count changed by delta (negative when spent).
        /// </summary>
        public static void Resource_CountChanging(ResourceID resource, int delta, ResourceSource source)
        {
            // The two raises run in order, so every listener of the first finishes before any
            // listener of the second starts. A failing listener in the first does not stop the
            // second, since Raise catches it.
            Raise(onResource_CountChanged, new Ev.Resource_CountChanging(resource, delta, source));
            Raise(onResourceCountChanged, new Common_ResourceCountChanging(resource, delta, source));
        }

        public static void Resource_FuelDecrement(int delta, Activity activity)
        {
            Raise(onFuelDecrement, new Resource_FuelSpend(delta, activity));
        }

        public static void Resource_CardOpened(ProgressReward reward, CardSource source)
        {
            Raise(onResource_CardOpened, new BonusCard_Opened(reward, source));
        }

        public static void Collection_ItemCountChange(CollectionItemID item, int count, int delta, ResourceSource source)
        {
            Raise(onCollection_ItemCountChange, new Collection_ItemsContChange(item, count, delta, source));
        }
        #endregion

        #region Boosters
        /// <summary>
        /// member is the race participant who used the booster.
        /// </summary>
        public static event Action<Booster_CountChanging> onBooster_CountChanging;
        public static event Action<Booster_Using> onBooster_Using;

        public static void Booster_CountChanged(Booster booster, int count)
        {
            Raise(onBooster_CountChanging, new Booster_CountChanging(booster, count));
        }

        public static void Booster_Used(Booster booster, RaceMemberT member)
        {
            Raise(onBooster_Using, new Booster_Using(booster, member));
        }
        #endregion

        #region Chests
        /// <summary>
        /// Chest events are dropped while locked like the other game-state events, including the
        /// rewards hook below.
        /// </summary>
        public static event Action<Chests_OpeningPreprocessing> onChest_OpeningProcessing;
        public static event Action<Chests_Opened> onChest_Opened;
        public static event Action<Chests_AddedToSlot> onChest_AddedToStorage;
        public static event Action<Chests_FreeStateChanged> onChest_FreeChanged;

        /// <summary>
        /// The content of an opening chest is made; listeners may change the rewards list before
        /// it is shown and applied.
        /// </summary>
        public static void Chest_OpeningProcessing(ChestT chest, List<ProgressReward> rewards)
        {
            // Nothing is returned, so any change a listener makes has to land in the rewards
            // argument itself. While locked, no listener runs and the list stays as made.
            Raise(onChest_OpeningProcessing, new Chests_OpeningPreprocessing(chest, rewards));
        }

        public static void Chest_Opened(ChestT chest, OpenChestSource source)
        {
            Raise(onChest_Opened, new Chests_Opened(chest, source));
        }

        public static void Chest_AddedToStorage(ChestT chest, int slot)
        {
            Raise(onChest_AddedToStorage, new Chests_AddedToSlot(chest, slot));
        }

        /// <summary>
        /// opened carries the new free state as the caller passes it.
        /// </summary>
        public static void Chest_FreeChanged(bool opened)
        {
            Raise(onChest_FreeChanged, new Chests_FreeStateChanged(opened));
        }
        #endregion

        #region Cars
        /// <summary>
        /// Car events carry the Cars.Car they concern; the values after it go on unchanged.
        /// </summary>
        public static event Action<Cars_AddToOwn> onCarAdded;
        public static event Action<Cars_AvailableTunungChanged> onCarAvailableTuningChanged;
        public static event Action<Ev.Cars_UpgradeInstalled> onCarUpgradeInstalled;
        public static event Action<Cars_PaintApplayed> onCarPaintChanged;
        public static event Action<Cars_StylingApplayed> onCarStylingChanged;
        public static event Action<Cars_WheelApplayed> onCarWheelChanged;

        public static void Cars_AddToOwning(Cars.Car car)
        {
            Raise(onCarAdded, new Cars_AddToOwn(car));
        }

        /// <summary>
        /// available is passed on unchanged as a ulong.
        /// </summary>
        public static void Cars_AvailableTuningChanged(Cars.Car car, ulong available)
        {
            Raise(onCarAvailableTuningChanged, new Cars_AvailableTunungChanged(car, available));
        }

        public static void Cars_UpgradeInstalled(Cars.Car car, UpgradeDesc upgrade)
        {
            Raise(onCarUpgradeInstalled, new Ev.Cars_UpgradeInstalled(car, upgrade));
        }

        public static void Cars_PaintChanged(Cars.Car car, Paint paint)
        {
            Raise(onCarPaintChanged, new Cars_PaintApplayed(car, paint));
        }

        public static void Cars_StylingChanged(Cars.Car car, StylingSlots slot, int variant)
        {
            Raise(onCarStylingChanged, new Cars_StylingApplayed(car, slot, variant));
        }

        /// <summary>
        /// model and axle go through as given; Raise does not check their range.
        /// </summary>
        public static void Cars_WheelChanged(Cars.Car car, int model, int axle)
        {
            Raise(onCarWheelChanged, new Cars_WheelApplayed(car, model, axle));
        }
        #endregion

        #region Character
        public static event Action<Character_Perk_Lerned> onCharacterPerkLerned;
        public static event Action<Character_Perk_PointsChanged> onCharacterPerkPointsChanged;

        public static void Character_PerkLerned(PerkID perk)
        {
            Raise(onCharacterPerkLerned, new Character_Perk_Lerned(perk));
        }

        public static void Character_PerkPointsChanged(PerkPointsState points)
        {
            Raise(onCharacterPerkPointsChanged, new Character_Perk_PointsChanged(points));
        }
        #endregion

        #region Immovables
        public static event Action<Ev.Immovable_Upgrade> onImmovableUpgrade;
        public static event Action<Ev.Immovable_Bought> onImmovableBought;

        public static void Immovable_Upgrade(Immovable immovable)
        {
            Raise(onImmovableUpgrade, new Ev.Immovable_Upgrade(immovable));
        }

        public static void Immovable_Bought(Immovable immovable)
        {
            Raise(onImmovableBought, new Ev.Immovable_Bought(immovable));
        }
        #endregion

        #region Quests
        public static event Action<Ev.Script_Added> onScriptAdded;
        public static event Action<Script_Complited> onScriptComplited;
        public static event Action<Script_Remove> onScriptRemove;

        public static void Script_Added(QuestT quest)
        {
            Raise(onScriptAdded, new Ev.Script_Added(quest));
        }

        /// <summary>
        /// Spelled Script_Comlited, but it raises onScriptComplited with a Script_Complited object.
        /// </summary>
        public static void Script_Comlited(QuestT quest)
        {
            Raise(onScriptComplited, new Script_Complited(quest));
        }

        public static void Script_Removed(QuestT quest)
        {
            Raise(onScriptRemove, new Script_Remove(quest));
        }
        #endregion

        #region Shop
        public static event Action<Shop_Action_Started> onShopActionStarted;
        public static event Action<Shop_Action_Removed> onShopActionRemoved;

        public static void Shop_ActionStarted(ShopAction action)
        {
            Raise(onShopActionStarted, new Shop_Action_Started(action));
        }

        public static void Shop_ActionRemoved(ShopAction action)
        {
            Raise(onShopActionRemoved, new Shop_Action_Removed(action));
        }
        #endregion

        #region Roulette
        /// <summary>
        /// The roulette hooks follow the same pattern as the chest ones: a list hook, then a
        /// free-state change.
        /// </summary>
        public static event Action<Roulette_SetCustomList> onRouletteInitializedList;
        public static event Action<Roulette_FreeChanged> onRoulette_FreeChanged;

        /// <summary>
        /// The roulette's prize list is made; listeners may rebuild it in place.
        /// </summary>
        public static void Roulette_IsInitializedList(List<RandomStruct> list)
        {
            // Returns nothing, so rebuilt prizes can only reach the roulette through the list
            // passed in; while locked, it stays as made.
            Raise(onRouletteInitializedList, new Roulette_SetCustomList(list));
        }

        /// <summary>
        /// Same shape as Chest_FreeChanged, but for the free roulette.
        /// </summary>
        public static void Roulette_FreeRouletteChanged(bool opened)
        {
            Raise(onRoulette_FreeChanged, new Roulette_FreeChanged(opened));
        }
        #endregion
    }
}
