using System;
using System.Collections.Generic;
using System.Text;
using DB.Activty.Events;
using DB.Boosters;
using DB.Cars;
using DB.Progress;
using DB.Race;
using LanteTra.Common;
using UnityEngine;

namespace DB.Activty
{
    /// <summary>
    /// One region of the city map and its activities: a ladder of opponents beaten in order, a
    /// chain of bosses, a few random races rerolled after each win, and a timed event. The
    /// opponents, rewards and event settings come from the definition file
    /// (Resources "regions/region.N"); the progress (ladder step, bosses beaten, the current random
    /// and event activities) is saved with the game under "regions".
    /// </summary>
    public class Region
    {
        #region Static: the list of regions
        static Region[] regions = new Region[0];
        static Dictionary<string, object> loadedData;
        static bool activitiesReady;
        static int _regionsOpened = 1;

        /// <summary>
        /// Number of regions the player has opened (region ids 0 .. regionsOpened - 1).
        /// </summary>
        public static int regionsOpened
        {
            get { return _regionsOpened; }
        }

        /// <summary>
        /// Id of the region the map shows last.
        /// </summary>
        public static int currentRegion
        {
            get;
            set;
        }

        /// <summary>
        /// The region with that id, or null when the id has no region (unknown or not built).
        /// </summary>
        public static Region Get(int id)
        {
            if (id < 0 || id >= regions.Length)
                return null;
            return regions[id];
        }

        /// <summary>
        /// Builds the regions (their definitions are read in the constructors) with their ladder
        /// and boss steps from the saved data: the quests' Init, which runs before InitRegions,
        /// reads them (GloabelTrainingScript asks whether region 0's ladder and boss are done).
        /// </summary>
        public static void Load(Dictionary<string, object> json)
        {
            loadedData = json;
            activitiesReady = false;
            _regionsOpened = Mathf.Max(1, json.GetInt("opened", 1));
            currentRegion = json.GetInt("current", 0);

            regions = new Region[4];
            regions[0] = new Region_A();
            regions[3] = new Region_D();
            foreach (Region region in regions)
                if (region != null)
                    region.InitSteps(SavedState(region));
        }

        static Dictionary<string, object> SavedState(Region region)
        {
            Dictionary<string, object> states = loadedData != null ? loadedData.GetJSON("list", 4) : new Dictionary<string, object>(4);
            return states.GetJSON(region.id.ToString(), -1);
        }

        /// <summary>
        /// Restores each region's random and event activities from the loaded save, or draws them
        /// fresh; after the quests' Init, so their listeners may shape the new ones.
        /// </summary>
        public static void InitRegions()
        {
            foreach (Region region in regions)
            {
                if (region == null)
                    continue;
                region.InitActivities(SavedState(region));
            }
            activitiesReady = true;
            if (currentRegion >= _regionsOpened || Get(currentRegion) == null)
                currentRegion = 0;
        }

        public static void Save(StringBuilder data)
        {
            // Before InitRegions has drawn the activities, the loaded data is written back unchanged.
            if (!activitiesReady && loadedData != null)
            {
                data.Append(LanteTra.DataProcess.Json.Encode(loadedData));
                return;
            }
            data.Append("{\"opened\":").Append(_regionsOpened);
            data.Append(",\"current\":").Append(currentRegion);
            data.Append(",\"list\":{");
            bool first = true;
            foreach (Region region in regions)
            {
                if (region == null)
                    continue;
                if (!first)
                    data.Append(',');
                first = false;
                data.Append('"').Append(region.id).Append("\":");
                region.SaveState(data);
            }
            data.Append("}}");
        }

        /// <summary>
        /// Brings region data saved by an older version up to toVersion. Versions before 1017 had
        /// no roulette flag and before 1018 no booster flags: a save whose first boss was already
        /// beaten gets markers telling GameProgress to set them.
        /// </summary>
        public static void Migration(Dictionary<string, object> json, int toVersion)
        {
            if (!json.ContainsKey("opened"))
                json["opened"] = 1L;
            Dictionary<string, object> list = json.GetJSON("list", 4);
            json["list"] = list;

            Dictionary<string, object> first = list.GetJSON("0", -1);
            int bossesBeaten = first != null ? first.GetInt("boss", 0) : 0;
            if (bossesBeaten >= 1 && GameProgress.migrationParams != null)
            {
                if (toVersion == 1017)
                    GameProgress.migrationParams["1017_need_open_ruolette"] = true;
                else if (toVersion >= 1018)
                    GameProgress.migrationParams["1018_need_open_boosters"] = true;
            }
        }

        /// <summary>
        /// Opens regions up to regionNumber (1-based: 2 opens the second region) and tells the map.
        /// Opening one already open does nothing.
        /// </summary>
        public static void OpenRegion(int regionNumber)
        {
            if (regionNumber <= _regionsOpened)
                return;
            _regionsOpened = regionNumber;
            GameProgress.Save();
            DB.Events.Manager.Region_Open(regionNumber);
        }

        /// <summary>
        /// Called every game update: an event whose time is over (expired, or its cooldown after
        /// completion ended) is replaced by a new one.
        /// </summary>
        public static void UpdateCycle()
        {
            foreach (Region region in regions)
            {
                if (region == null || region.eventVariants.Count == 0)
                    continue;
                if (region._eventActivity == null || region._eventActivity.timeToExpire <= 0)
                    region.RerollEventActivity();
            }
        }
        #endregion

        public readonly int id;

        protected RandomRewardData randomRewardMoney;
        protected Vector2 ladderIconPosition;
        protected Vector2 bossIconPosition;
        protected Vector2 eventIconPosition;
        protected Vector2 onlineIconPosition;
        protected Vector2[] randomActivityPositions = new Vector2[0];

        // Definition, read by ParseDifiniction.
        LadderInfo[] ladderSteps = new LadderInfo[0];
        BossInfo[] bosses = new BossInfo[0];
        int[] bossMinLadder = new int[0];
        List<CarInstanceInfo[]> randomCars = new List<CarInstanceInfo[]>();
        List<RandomRewardsDescription> randomRewards = new List<RandomRewardsDescription>();
        List<string> randomDrivers = new List<string>();
        int randomWinExpa = 20;
        int randomLooseExpa = 5;
        int randomLooseMoney = 50;
        List<Dictionary<string, object>> eventVariants = new List<Dictionary<string, object>>();
        int eventDuration = 86400;

        // Progress.
        int ladderStep;
        int bossStep;
        Activity_Ladder _ladderActivity;
        Activity_Boss _bossActivity;
        Activity_Random[] _randomActivities = new Activity_Random[0];
        EventActivity _eventActivity;

        public Region(int id)
        {
            this.id = id;
            randomRewardMoney = new RandomRewardData(300.0, 100.0);
        }

        public Activity_Ladder ladderActivity
        {
            get { return _ladderActivity; }
        }

        public Activity_Boss bossActivity
        {
            get { return _bossActivity; }
        }

        public EventActivity eventActivity
        {
            get { return _eventActivity; }
        }

        public Activity_Random[] randomActivityList
        {
            get { return _randomActivities; }
        }

        /// <summary>
        /// Ladder steps won so far: 0 before the first win, the ladder length once complete.
        /// </summary>
        public int currentLadderLevel
        {
            get { return ladderStep; }
        }

        #region Definition
        protected void SetRandomActivityLength(int length)
        {
            randomActivityPositions = new Vector2[length];
        }

        /// <summary>
        /// Reads the region's definition: "ladder" (LadderInfo per step), "bosses" (BossInfo per
        /// boss), "random" ("cars": a list of car lists per ladder level, "drivers", "rewards":
        /// weighted RandomRewardsDescription, "winExpa", "looseExpa", "looseMoney", "money":
        /// [base, spread]), "events" ("duration" in seconds, "list" of event variants) and
        /// optional icon positions ("icons": {"ladder":[x,y], ...}) that override the built-in
        /// ones. A missing file leaves the region without activities.
        /// </summary>
        protected void ParseDifiniction(string path)
        {
            TextAsset asset = UnityEngine.Resources.Load<TextAsset>(path);
            if (asset == null)
            {
                Debug.LogWarning("Region definition not found: " + path);
                return;
            }
            Dictionary<string, object> root = LanteTra.DataProcess.Json.Parse(asset.text) as Dictionary<string, object>;
            if (root == null)
                return;

            List<object> ladderJSON = root.GetArray("ladder", 0);
            ladderSteps = new LadderInfo[ladderJSON.Count];
            for (int i = 0; i < ladderSteps.Length; i++)
                ladderSteps[i].ParceJSON(ladderJSON.GetJSON(i, "{}"));

            List<object> bossJSON = root.GetArray("bosses", 0);
            bosses = new BossInfo[bossJSON.Count];
            bossMinLadder = new int[bossJSON.Count];
            for (int i = 0; i < bosses.Length; i++)
            {
                Dictionary<string, object> json = bossJSON.GetJSON(i, "{}");
                bosses[i].ParceJSON(json);
                bossMinLadder[i] = json.GetInt("minLadder", 0);
            }

            Dictionary<string, object> random = root.GetJSON("random", "{}");
            foreach (object levelCars in random.GetArray("cars", 0))
            {
                List<object> list = levelCars as List<object>;
                if (list == null || list.Count == 0)
                    continue;
                CarInstanceInfo[] cars = new CarInstanceInfo[list.Count];
                for (int i = 0; i < cars.Length; i++)
                    cars[i] = ParseCarInstance(list.GetJSON(i, "{}"));
                randomCars.Add(cars);
            }
            foreach (object driver in random.GetArray("drivers", 0))
                randomDrivers.Add(driver as string);
            List<object> rewardsJSON = random.GetArray("rewards", 0);
            for (int i = 0; i < rewardsJSON.Count; i++)
            {
                RandomRewardsDescription description = new RandomRewardsDescription();
                description.ParseJSON(rewardsJSON.GetJSON(i, "{}"));
                randomRewards.Add(description);
            }
            randomWinExpa = random.GetInt("winExpa", randomWinExpa);
            randomLooseExpa = random.GetInt("looseExpa", randomLooseExpa);
            randomLooseMoney = random.GetInt("looseMoney", randomLooseMoney);
            List<object> money = random.GetArray("money", 0);
            if (money.Count == 2)
                randomRewardMoney = new RandomRewardData(money.GetFloat(0, 0f), money.GetFloat(1, 0f));

            Dictionary<string, object> events = root.GetJSON("events", "{}");
            eventDuration = events.GetInt("duration", eventDuration);
            List<object> variants = events.GetArray("list", 0);
            for (int i = 0; i < variants.Count; i++)
                eventVariants.Add(variants.GetJSON(i, "{}"));

            Dictionary<string, object> icons = root.GetJSON("icons", -1);
            if (icons != null)
            {
                ladderIconPosition = ReadPosition(icons, "ladder", ladderIconPosition);
                bossIconPosition = ReadPosition(icons, "boss", bossIconPosition);
                eventIconPosition = ReadPosition(icons, "event", eventIconPosition);
                onlineIconPosition = ReadPosition(icons, "online", onlineIconPosition);
            }
        }

        static Vector2 ReadPosition(Dictionary<string, object> icons, string key, Vector2 defaultValue)
        {
            List<object> xy = icons.GetArray(key, -1);
            if (xy == null || xy.Count < 2)
                return defaultValue;
            return new Vector2(xy.GetFloat(0, 0f), xy.GetFloat(1, 0f));
        }

        static CarInstanceInfo ParseCarInstance(Dictionary<string, object> json)
        {
            CarInstanceInfo info = new CarInstanceInfo(json.GetString("car", null), json.GetInt("variant", -1), json.GetInt("carPrefab", 0));
            info.drag_402 = json.GetFloat("drag", 0f);
            info.stageMin = json.GetInt("stageMin", 0);
            info.stageMax = json.GetInt("stageMax", 1);
            return info;
        }
        #endregion

        #region Overridden by the regions
        /// <summary>
        /// Whether the car may enter the activity; every car by default.
        /// </summary>
        public virtual bool CheckCarAvailable(Car car, Activity targetActivity)
        {
            return true;
        }

        public bool CheckSelectedCarAvailable(Activity targetActivity)
        {
            return Car.selected != null && CheckCarAvailable(Car.selected, targetActivity);
        }

        protected virtual MapID[] GetRandomActivityAvailableMap(Activity_Random activity)
        {
            return new MapID[] { MapID.region_1_Illegal };
        }

        protected virtual RaceDefinition[] RandomRaceTypes()
        {
            return new RaceDefinition[] { RaceDefinition.drag_402 };
        }
        #endregion

        #region Activities
        void InitSteps(Dictionary<string, object> state)
        {
            ladderStep = state != null ? Mathf.Clamp(state.GetInt("ladder", 0), 0, ladderSteps.Length) : 0;
            bossStep = state != null ? Mathf.Clamp(state.GetInt("boss", 0), 0, bosses.Length) : 0;

            _ladderActivity = CreateLadderActivity(ladderStep);
            _bossActivity = CreateBossActivity(bossStep);
        }

        void InitActivities(Dictionary<string, object> state)
        {
            _randomActivities = new Activity_Random[randomActivityPositions.Length];
            List<object> randomState = state != null ? state.GetArray("random", -1) : null;
            for (int i = 0; i < _randomActivities.Length; i++)
            {
                Dictionary<string, object> saved = randomState != null ? randomState.GetJSON(i, null) : null;
                _randomActivities[i] = saved != null ? RestoreRandomActivity(i, saved) : CreateRandomActivity(i);
            }

            Dictionary<string, object> eventState = state != null ? state.GetJSON("event", -1) : null;
            if (eventState != null)
                _eventActivity = RestoreEventActivity(eventState);
            if (_eventActivity == null && eventVariants.Count > 0)
                _eventActivity = CreateEventActivity();
        }

        void SaveState(StringBuilder data)
        {
            data.Append("{\"ladder\":").Append(ladderStep);
            data.Append(",\"boss\":").Append(bossStep);
            data.Append(",\"random\":[");
            for (int i = 0; i < _randomActivities.Length; i++)
            {
                if (i > 0)
                    data.Append(',');
                data.Append('{');
                _randomActivities[i].ToJSON(data);
                data.Append(",\"car\":\"").Append(_randomActivities[i].opponentCar.path).Append('"');
                data.Append(",\"variant\":").Append(_randomActivities[i].opponentCar.variant);
                data.Append(",\"map\":").Append((int)_randomActivities[i].map);
                data.Append(",\"money\":").Append(_randomActivities[i].winMoney);
                data.Append('}');
            }
            data.Append(']');
            if (_eventActivity != null && _eventActivity.variant >= 0)
            {
                data.Append(",\"event\":{");
                _eventActivity.ToJSON(data);
                data.Append('}');
            }
            data.Append('}');
        }

        Activity_Ladder CreateLadderActivity(int step)
        {
            int length = ladderSteps.Length;
            if (step >= length)
            {
                Activity_Ladder done = new Activity_Ladder(length, length);
                done.complited = true;
                done.mapPosition = ladderIconPosition;
                return done;
            }

            LadderInfo info = ladderSteps[step];
            Activity_Ladder activity = new Activity_Ladder(step + 1, length);
            activity.raceDefinition = info.raceDefinition;
            activity.map = info.mapId;
            activity.opponent = new DriverDescription(info.opponentName);
            activity.opponentCar = new CarInstanceInfo(info.carInstance, -1, info.carPrefab);
            activity.opponentCar.drag_402 = info.drag_402;
            activity.winMoney = info.winMoney;
            activity.winExpa = info.winExpa;
            activity.looseExpa = info.winExpa / 4;
            activity.rewards = CollectRewards(info.rewardCount, info.reward_1, info.reward_2, info.reward_3);
            activity.addRewardInfo = info.addRewardinfo;
            activity.mapPosition = ladderIconPosition;
            // The same seed for the same step, so a retry meets the same opponent car.
            activity.randomSeed = id * 1000 + step;
            activity.onRaceEnded += win => LadderRaceEnded(activity, win);

            DB.Events.Manager.Region_LadderActivityInitialyzing(this, activity);
            return activity;
        }

        static ProgressReward[] CollectRewards(int count, ProgressReward r1, ProgressReward r2, ProgressReward r3)
        {
            List<ProgressReward> list = new List<ProgressReward>(3);
            if (count >= 1 && r1 != null) list.Add(r1);
            if (count >= 2 && r2 != null) list.Add(r2);
            if (count >= 3 && r3 != null) list.Add(r3);
            return list.ToArray();
        }

        void LadderRaceEnded(Activity_Ladder activity, bool win)
        {
            if (!win || activity != _ladderActivity || activity.complited)
                return;
            activity.complited = true;
            ladderStep++;
            _ladderActivity = CreateLadderActivity(ladderStep);
            GameProgress.Save();
            DB.Events.Manager.Region_LadderStepComplited(this, activity, _ladderActivity);
        }

        Activity_Boss CreateBossActivity(int step)
        {
            int length = bosses.Length;
            if (step >= length)
            {
                Activity_Boss done = new Activity_Boss(Mathf.Max(length, 1), length, length);
                done.complited = true;
                done.mapPosition = bossIconPosition;
                return done;
            }

            BossInfo info = bosses[step];
            Activity_Boss activity = new Activity_Boss(step + 1, step + 1, length);
            activity.raceDefinition = info.raceDefinition;
            activity.map = info.mapId;
            activity.opponent = new DriverDescription(info.opponentName);
            activity.opponentCar = new CarInstanceInfo(info.carInstance, -1, info.carPrefab);
            activity.opponentCar.drag_402 = info.drag_402;
            RewardInitData[] inits = { info.reward_1, info.reward_2, info.reward_3 };
            List<ProgressReward> rewards = new List<ProgressReward>(3);
            for (int i = 0; i < info.rewardCount && i < 3; i++)
                rewards.Add(ProgressReward.Create(inits[i]));
            activity.rewards = rewards.ToArray();
            activity.addRewardInfo = info.addRewardinfo;
            activity.mapPosition = bossIconPosition;
            activity.randomSeed = id * 1000 + 500 + step;
            activity.onRaceEnded += win => BossRaceEnded(activity, win);
            return activity;
        }

        void BossRaceEnded(Activity_Boss activity, bool win)
        {
            if (!win || activity != _bossActivity || activity.complited)
                return;
            activity.complited = true;
            bossStep++;
            _bossActivity = CreateBossActivity(bossStep);
            GameProgress.Save();
            DB.Events.Manager.Region_BossComplited(this, activity, _bossActivity);
        }

        /// <summary>
        /// Whether the activity cannot be started yet: a boss whose definition asks for more ladder
        /// wins ("minLadder") than the player has.
        /// </summary>
        public bool IsActivityLocked(Activity activity)
        {
            Activity_Boss boss = activity as Activity_Boss;
            if (boss == null || boss.complited)
                return false;
            int index = boss.progress_current - 1;
            return index >= 0 && index < bossMinLadder.Length && currentLadderLevel < bossMinLadder[index];
        }

        /// <summary>
        /// Ladder wins the current boss needs before it can be raced (0 when it is open).
        /// </summary>
        public int GetBossRequiredLadderLevel()
        {
            return bossStep < bossMinLadder.Length ? bossMinLadder[bossStep] : 0;
        }

        /// <summary>
        /// A random opponent car of that ladder level (clamped to the levels the region lists).
        /// </summary>
        public CarInstanceInfo GetRandomDragCar(int ladderLevel)
        {
            if (randomCars.Count == 0)
            {
                if (ladderSteps.Length == 0)
                    return new CarInstanceInfo(null);
                LadderInfo step = ladderSteps[Mathf.Clamp(ladderLevel, 0, ladderSteps.Length - 1)];
                CarInstanceInfo fromLadder = new CarInstanceInfo(step.carInstance, -1, step.carPrefab);
                fromLadder.drag_402 = step.drag_402;
                return fromLadder;
            }
            CarInstanceInfo[] cars = randomCars[Mathf.Clamp(ladderLevel, 0, randomCars.Count - 1)];
            return cars[UnityEngine.Random.Range(0, cars.Length)];
        }

        Activity_Random CreateRandomActivity(int index)
        {
            // The opponent is one level below, at or above the player's ladder level.
            Activity_Random activity = new Activity_Random(UnityEngine.Random.Range(-1, 2));
            RaceDefinition[] types = RandomRaceTypes();
            activity.raceDefinition = types[UnityEngine.Random.Range(0, types.Length)];
            MapID[] maps = GetRandomActivityAvailableMap(activity);
            activity.map = maps[UnityEngine.Random.Range(0, maps.Length)];
            activity.opponentCar = GetRandomDragCar(currentLadderLevel + activity.ladderOffset);
            activity.winMoney = randomRewardMoney.GetRandom();
            activity.randomSeed = UnityEngine.Random.Range(0, int.MaxValue);
            SetupRandomActivity(index, activity);
            activity.rewards = DrawRandomRewards(activity.randomSeed);

            DB.Events.Manager.Region_RandomActivityInitialyzing(this, activity);
            return activity;
        }

        Activity_Random RestoreRandomActivity(int index, Dictionary<string, object> json)
        {
            Activity_Random activity = new Activity_Random(0);
            activity.ParceJSON(json);
            activity.opponentCar = GetRandomDragCar(currentLadderLevel + activity.ladderOffset);
            string car = json.GetString("car", null);
            if (car != null)
                activity.opponentCar = new CarInstanceInfo(car, json.GetInt("variant", -1), activity.opponentCar.prefabID);
            activity.map = (MapID)json.GetInt("map", (int)GetRandomActivityAvailableMap(activity)[0]);
            activity.winMoney = json.GetInt("money", randomRewardMoney.GetRandom());
            SetupRandomActivity(index, activity);
            activity.rewards = DrawRandomRewards(activity.randomSeed);
            // The save holds the seed, not the rewards: the quests plant theirs again.
            DB.Events.Manager.Region_RandomActivityInitialyzing(this, activity);
            return activity;
        }

        void SetupRandomActivity(int index, Activity_Random activity)
        {
            activity.id = index;
            // Drawn from the activity's saved seed, so a restored activity keeps its driver.
            LanteTra.Tools.Unity.Common.PushRandomState(activity.randomSeed);
            activity.opponent = new DriverDescription(randomDrivers.Count > 0 ? randomDrivers[UnityEngine.Random.Range(0, randomDrivers.Count)] : null);
            LanteTra.Tools.Unity.Common.PopRandomSeed();
            activity.winExpa = randomWinExpa;
            activity.looseExpa = randomLooseExpa;
            activity.looseMoney = randomLooseMoney;
            activity.cardsAreRandom = true;
            activity.mapPosition = randomActivityPositions[index];
            activity.onRaceEnded += win => RandomRaceEnded(activity, win);
        }

        /// <summary>
        /// The random race's three cards (RandomCardScreen shows one a reward; the training quests
        /// replace them by place), each drawn from the region's table by weight, with the
        /// activity's seed (a restored activity shows the rewards it had), among the entries that
        /// are available now; none when no entry qualifies.
        /// </summary>
        ProgressReward[] DrawRandomRewards(int seed)
        {
            int total = 0;
            foreach (RandomRewardsDescription d in randomRewards)
                if (RandomRewardAvailable(d))
                    total += d.weight;
            if (total == 0)
                return new ProgressReward[0];

            ProgressReward[] drawn = new ProgressReward[3];
            LanteTra.Tools.Unity.Common.PushRandomState(seed);
            for (int i = 0; i < drawn.Length; i++)
            {
                int pick = UnityEngine.Random.Range(0, total);
                foreach (RandomRewardsDescription d in randomRewards)
                {
                    if (!RandomRewardAvailable(d))
                        continue;
                    if (pick < d.weight)
                    {
                        drawn[i] = d.reward;
                        break;
                    }
                    pick -= d.weight;
                }
            }
            LanteTra.Tools.Unity.Common.PopRandomSeed();
            return drawn;
        }

        /// <summary>
        /// An entry may be drawn when its minimum ladder level is reached, its condition (if any)
        /// holds, and, for a random chest, a chest slot is free (ChestRandomReward rerolls the
        /// rewards when the slots fill up).
        /// </summary>
        bool RandomRewardAvailable(RandomRewardsDescription d)
        {
            if (d.ladderLevel > currentLadderLevel || d.weight <= 0 || d.reward == null)
                return false;
            if (d.condition != null && !d.condition.Check())
                return false;
            if (d.reward.type == RewardType.randomChest && !DB.Chest.Chest.AllowRandomLoot())
                return false;
            return true;
        }

        void RandomRaceEnded(Activity_Random activity, bool win)
        {
            if (!win)
                return;
            int index = Array.IndexOf(_randomActivities, activity);
            if (index < 0)
                return;
            activity.complited = true;
            Activity_Random next = CreateRandomActivity(index);
            _randomActivities[index] = next;
            GameProgress.Save();
            DB.Events.Manager.Region_RandomActivityComplited(this, activity, next);
        }

        /// <summary>
        /// Draws a new random activity in place of the given one, or of every one when null.
        /// </summary>
        public void RerollRandomActivity(Activity_Random activity = null)
        {
            for (int i = 0; i < _randomActivities.Length; i++)
            {
                if (activity != null && _randomActivities[i] != activity)
                    continue;
                _randomActivities[i].Remove();
                _randomActivities[i] = CreateRandomActivity(i);
            }
            GameProgress.Save();
        }

        /// <summary>
        /// Draws the rewards of the random activities again, keeping their races.
        /// </summary>
        public void RerollRandomActivityReward()
        {
            foreach (Activity_Random activity in _randomActivities)
                activity.rewards = DrawRandomRewards(activity.randomSeed);
        }

        EventActivity CreateEventActivity()
        {
            int variant = UnityEngine.Random.Range(0, eventVariants.Count);
            EventActivity activity = BuildEventActivity(variant);
            activity.expireTime = LanteTra.Application.localTime + eventDuration;
            activity.InitNewEvent();
            return activity;
        }

        EventActivity RestoreEventActivity(Dictionary<string, object> json)
        {
            int variant = json.GetInt("variant", -1);
            if (variant < 0 || variant >= eventVariants.Count)
                return null;
            EventActivity activity = BuildEventActivity(variant);
            activity.ParceJSON(json);
            return activity;
        }

        /// <summary>
        /// An event of the definition's variant: type 1 (tournament) is a phased event with the
        /// variant's "phases"; type 0 (swap) is one race in a given car ("player", "opponent").
        /// </summary>
        EventActivity BuildEventActivity(int variant)
        {
            Dictionary<string, object> json = eventVariants[variant];
            EventActivity activity;
            if ((EventActivityType)json.GetInt("type", (int)EventActivityType.tournament) == EventActivityType.swap)
            {
                SwapActivity swap = new SwapActivity();
                swap.playerCar = new CarInstanceInfo(json.GetString("player", null));
                swap.opponentCar = new CarInstanceInfo(json.GetString("opponent", null));
                activity = swap;
            }
            else
            {
                TournamentInitData initData = new TournamentInitData();
                initData.ParseJSON(json);
                activity = new TournamentActivity(initData);
            }
            activity.region = this;
            activity.variant = variant;
            activity.winMoney = json.GetInt("winMoney", 0);
            activity.winExpa = json.GetInt("winExpa", 0);
            activity.map = (MapID)json.GetInt("map", (int)MapID.region_1_Illegal);
            activity.mapPosition = eventIconPosition;
            return activity;
        }

        /// <summary>
        /// Replaces the event with a new one (its time starts now) and tells the map.
        /// </summary>
        public void RerollEventActivity()
        {
            if (eventVariants.Count == 0)
                return;
            EventActivity previous = _eventActivity;
            _eventActivity = CreateEventActivity();
            if (previous != null)
                previous.Remove();
            GameProgress.Save();
            DB.Events.Manager.Region_EventRerolled(this, previous, _eventActivity);
        }
        #endregion

        #region Starting the activities
        /// <summary>
        /// Common start of every activity: remembers the region and the start time.
        /// </summary>
        void BeginActivity(Activity activity)
        {
            currentRegion = id;
            activity.beginTime = LanteTra.Application.localTime;
        }

        /// <summary>
        /// The ladder race itself is built by the region (it picks the race script).
        /// </summary>
        public virtual void StartLadderAcivity(Activity_Ladder activity, Booster[] boosters)
        {
            BeginActivity(activity);
        }

        public virtual void StartBossActivity(Activity_Boss activity, Booster[] boosters)
        {
            if (IsActivityLocked(activity))
                return;
            BeginActivity(activity);
            DB.Race.Drag.Drag_Boss race = new DB.Race.Drag.Drag_Boss(activity, this);
            race.raceMap = Map.Create(activity.map);
            race.dragScript = new DB.Race.Scripts.Drag.Drag_Boss(race);
            race.boosters = boosters;
            LanteTra.Environment.PushEnvironment(DB.Environments.Race.Create(race));
        }

        public virtual void StartRandomAcivity(Activity_Random activity, Booster[] boosters)
        {
            BeginActivity(activity);
            DB.Race.Drag.Drag_Random race = new DB.Race.Drag.Drag_Random(activity, this);
            race.raceMap = Map.Create(activity.map);
            race.dragScript = new DB.Race.Scripts.Drag.Drag_Random(race);
            race.boosters = boosters;
            LanteTra.Environment.PushEnvironment(DB.Environments.Race.Create(race));
        }

        public void StartEventActivity(EventActivity activity, Booster[] boosters)
        {
            BeginActivity(activity);
            DB.Race.Drag.Drag_Event race = new DB.Race.Drag.Drag_Event(activity, this);
            // An event a script makes (FirstEvent's swap) names no map: it runs on the region's
            // first random-race map.
            race.raceMap = Map.Create(activity.map != MapID.unknown ? activity.map : GetRandomActivityAvailableMap(null)[0]);
            if (activity is SwapActivity)
                race.dragScript = new DB.Race.Scripts.Drag.Events.Swap(race, activity as SwapActivity);
            else
                race.dragScript = new DB.Race.Scripts.Drag.Events.Tournament(race, activity as TournamentActivity);
            race.boosters = boosters;
            LanteTra.Environment.PushEnvironment(DB.Environments.Race.Create(race));
        }
        #endregion
    }
}
