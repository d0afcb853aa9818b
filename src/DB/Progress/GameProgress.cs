/*
 * Keeps the player's progress as one JSON object and stores it on disk as UTF-8 bytes XORed with
 * the bytes of the profile key, with the key repeating over the data. SetTargetProfile picks the
 * profile and its directory. LoadFromDisk then sets up the encoding, key and after-save queue, and
 * reads progress.sav; LoadFromCloud instead decodes a cloud payload with that same key. Parse
 * migrates older saves, hands each section to its subsystem's Load, runs the Init steps and
 * registers Update. Update then writes the file when Save has marked progress dirty. GameMetaData,
 * CloudSave, GameRate, FuelAdvertisement and Milestones make up the "metadata" section.
 */
using DB.Progress.Collections;
using UnityEngine;
using LanteTra;
using DB.Chest;
using DB.Activty;
using DB.Progress.Quests;
using DB.Progress.Achivements;
using DB.Cars;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DB.PremiumShop.Actions;
using DB.PremiumShop.Resource;
using DB.Boosters;
using DB.Progress.MetaData;
using DB.Progress.ServerConenction;
using DB.Progress.CrossPromo;
using System.Collections;
using DB.GUI.Roulette;
using LanteTra.Common;
using DB.Data;
using DataProcess = LanteTra.DataProcess;

namespace DB.Progress
{
    public static class GameProgress
    {
        /// <summary>
        /// UTF-8 encoding with no byte-order mark, so the encoded text starts directly with the
        /// JSON '{'. LoadFromDisk creates it. Decoding, encoding and EscapeString all use it.
        /// </summary>
        private static UTF8Encoding UTFnoBOM;

        /// <summary>
        /// Bit set of one-bit progress flags, where the ProgressFlag value is the bit index. Parse
        /// makes it at least 11 bytes (88 bits). GetProgressSaveData stores it as base64 under
        /// "progress".
        /// </summary>
        private static byte[] progressFlags;
        /// <summary>
        /// Written as "common.version" by GetProgressSaveData. Parse runs Migration for a save
        /// whose version is lower than this, unless the version is -1.
        /// </summary>
        private const int saveProtocolVersion = 1018;
        /// <summary>
        /// UTF-8 bytes of the profile key. Byte j of the data is XORed with key[j % length].
        /// Because XOR undoes itself, one loop both encodes and decodes.
        /// </summary>
        private static byte[] encodeKey;

        public static string profileDirectory { get; private set; }

        private static StringBuilder escapeBuilder;

        /// <summary>
        /// Callbacks that SaveToDisk runs after its next write. LoadFromDisk recreates the queue,
        /// so callbacks queued before a load are dropped.
        /// </summary>
        private static Queue<Action> executeAfterSave;

        private static LanteTra.Auth.AuthResult currentProfile;

        /// <summary>
        /// Must run before LoadFromDisk, which reads currentProfile.key and profileDirectory. A
        /// profile with auth method none is rejected before any state changes. The directory is
        /// created when it is missing.
        /// </summary>
        public static void SetTargetProfile(LanteTra.Auth.AuthResult authResult, string profileDataPath)
        {
            if (authResult.method == LanteTra.Auth.AuthMethod.none)
            {
                throw new Exception("target profile not authorized!");
            }

            currentProfile = authResult;
            profileDirectory = profileDataPath;

            if (!Directory.Exists(profileDirectory))
            {
                Directory.CreateDirectory(profileDirectory);
            }
        }

        public static GameLoadingResult LoadFromDisk()
        {
            // These three are rebuilt on every load. ExecuteAfterSave, EscapeString and
            // ParseBinaryToJSON all need them, so they only work once this has run.
            executeAfterSave = new Queue<Action>(10);
            escapeBuilder = new StringBuilder(100);
            UTFnoBOM = new UTF8Encoding(false);

            encodeKey = UTFnoBOM.GetBytes(currentProfile.key);


            string localProgressFile = Path.Combine(profileDirectory, "progress.sav");
            byte[] localProgressData = null;
            if (File.Exists(localProgressFile))
            {
                localProgressData = File.ReadAllBytes(localProgressFile);
            }
            // A missing file gives notFound. An unreadable file gives error below, so callers can
            // tell the two cases apart.
            if (localProgressData == null)
            {
                return new GameLoadingResult(LoadingResult.notFound, null);
            }

            Dictionary<string, object> localProgressJSON = null;
            // Parse exceptions are reported and swallowed, and localProgressJSON stays null.
            // ParseBinaryToJSON also returns null for fewer than two top-level keys. Both cases
            // end in the error result below.
            try
            {
                localProgressJSON = ParseBinaryToJSON(localProgressData);
            }
            catch (Exception e)
            {
                string st = e.StackTrace;
                LanteTra.Develop.DevTools.Report("Local profile parsing error", "Message: " + e.Message + "\nStack: " + st, LanteTra.Develop.ReportLevel.error);
                Metrics.LogError("Local profile parsing error: " + e.Message, st);
            }
            if (localProgressJSON == null)
            {
                return new GameLoadingResult(LoadingResult.error, null);
            }

            // Copies the file that just decoded to last_success.sav, and RestoreLastSave copies it
            // back later. The copy happens before Parse, so it proves only that the JSON decoded,
            // not that the subsystems accepted it.
            try
            {
                string lastSuccessFile = Path.Combine(profileDirectory, "last_success.sav");
                File.Copy(localProgressFile, lastSuccessFile, true);
            }
            finally { }

            return new GameLoadingResult(LoadingResult.success, localProgressJSON);
        }

        /// <summary>
        /// Set to true only after a successful cloud parse. Nothing in this class resets it.
        /// </summary>
        public static bool loadedFromCloud { get; private set; }

        /// <summary>
        /// Decodes with encodeKey and UTFnoBOM, which only LoadFromDisk sets. Without them
        /// ParseBinaryToJSON throws, the catch below logs it, and onLoaded gets error. onLoaded
        /// runs inside the CloudLoadRequest callback.
        /// </summary>
        public static void LoadFromCloud(System.Action<GameLoadingResult> onLoaded)
        {
            Social_Controller.active.CloudLoadRequest((res, data) =>
            {
                if (res != CloudSaveRequestResult.loaded)
                {
                    onLoaded(new GameLoadingResult(LoadingResult.error, null));
                    return;
                }
                // A payload shorter than 10 bytes counts as no save. For example, an empty array
                // gives notFound rather than a parse attempt.
                if (data.gameData.Length < 10)
                {
                    onLoaded(new GameLoadingResult(LoadingResult.notFound, null));
                    return;
                }

                Dictionary<string, object> cloudProgressJSON = null;
                try
                {
                    // ParseBinaryToJSON decodes data.gameData in place, so afterwards the payload
                    // array holds plain text.
                    cloudProgressJSON = ParseBinaryToJSON(data.gameData);
                }
                catch (Exception e)
                {
                    string st = e.StackTrace;
                    LanteTra.Develop.DevTools.Report("Cloud profile parsing error", "Message: " + e.Message + "\nStack: " + st, LanteTra.Develop.ReportLevel.error);
                    Metrics.LogError("Cloud profile parsing error: " + e.Message, st);
                }
                if (cloudProgressJSON == null)
                {
                    onLoaded(new GameLoadingResult(LoadingResult.error, null));
                    return;
                }
                loadedFromCloud = true;
                onLoaded(new GameLoadingResult(LoadingResult.success, cloudProgressJSON));
            });
        }

        /// <summary>
        /// Decodes saveData in place and returns its top-level JSON object. The result is null when
        /// the object has fewer than two entries. Each bad-input case logs a CRITICAL metric and
        /// then throws.
        /// </summary>
        public static Dictionary<string, object> ParseBinaryToJSON(byte[] saveData)
        {
            if(encodeKey == null) {
                Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", "key_is_null"));
                throw new Exception("encode key is null");
            }
            if(encodeKey.Length == 0) {
                Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", "key_is_empty"));
                throw new Exception("encode key is empty");
            }
            if(saveData == null) {
                Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", "data_is_null"));
                throw new Exception("progress data is null");
            }
            if(UTFnoBOM == null) {
                Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", "encoding_is_null"));
                throw new Exception("encoding data is null");
            }
            int keyLength = encodeKey.Length;
            // Key bytes repeat over the data. With a 3-byte key, byte 4 is XORed with key[4 % 3] =
            // key[1].
            for (var j = 0; j < saveData.Length; j++)
            {
                byte keyByte = encodeKey[j % keyLength];
                saveData[j] ^= keyByte;
            }

            string noBOM = UTFnoBOM.GetString(saveData);
            if(noBOM.Length == 0) {
                Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", "noBOM_Empty"));
                throw new Exception("noBOM string is empty");
            }
            // Text before the first '{' counts as an old-format prefix of at most 10 characters,
            // and it is dropped. A '{' at index 3 keeps the text from index 3 on. A '{' at index
            // 11, or no '{' at all, throws.
            char startChar = noBOM[0];
            if (startChar != '{')
            {
                LanteTra.Develop.DevTools.Report("Converting save file from old format", string.Empty, LanteTra.Develop.ReportLevel.warning);
                int firstBracket = noBOM.IndexOf('{');
                if (firstBracket < 0 || firstBracket > 10)
                {
                    throw new Exception("invalid save format. Expected bracket");
                }
                noBOM = noBOM.Substring(firstBracket);
            }

            System.Object saveObject = null;
            // A Json.Parse exception is only logged, and saveObject stays null, so the check below
            // then throws "parse result is null".
            try
            {
                saveObject = DataProcess.Json.Parse(noBOM);
            }
            catch (Exception)
            {

                Debug.LogError("JSON Parce error. String value:" + noBOM + " DataLength " + saveData.Length);
            }
           
            if (!(saveObject is Dictionary<string, object> progressJSON))
            {
                if (saveObject == null)
                {
                    Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", "result_is_null"));
                    throw new Exception("parse result is null");
                }
                Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", new MetricEventParam("not_JSON", saveObject.ToString())));
                throw new Exception("prase result not JSON it:" + saveObject.ToString());
            }
            // An object such as "{}", or one holding a single key, becomes null. The callers above
            // turn null into an error result.
            if (progressJSON.Count < 2)
            {
                progressJSON = null;
            }

            return progressJSON;
        }

        /// <summary>
        /// Stores arbitrary text as base64 of its UTF-8 bytes, so quotes or backslashes can sit
        /// inside a hand-built JSON string without escaping. Needs UTFnoBOM, so it fails before
        /// LoadFromDisk.
        /// </summary>
        public static string EscapeString(string source)
        {
            byte[] sourceBytes = UTFnoBOM.GetBytes(source);
            return Convert.ToBase64String(sourceBytes);
        }

        /// <summary>
        /// Any failure gives "???": bad base64, null input, or an encoding that is not set up yet.
        /// </summary>
        public static string UnescapeString(string encoded)
        {
            try
            {
                string result = UTFnoBOM.GetString(Convert.FromBase64String(encoded));
                return result;
            }
            catch { return "???"; }
        }

        /// <summary>
        /// Order matters. Flags are decoded first, then the save is migrated, then every section's
        /// Load runs, then every Init step runs. Any exception is reported with the section or step
        /// name and rethrown.
        /// </summary>
        public static void Parse(Dictionary<string, object> json)
        {
            CarPrefab.Init();

            progressFlags = null;
            // A save with no "common.version" gets -1, and the migration check below skips -1.
            Dictionary<string, object> common = DictionaryExtension.GetJSON(json, "common", "{}");
            int version = DictionaryExtension.GetInt(common, "version", -1);

            string flagsString = DictionaryExtension.GetString(json, "progress", null);
            // 11 bytes hold 88 flags. Shorter data is zero-padded at the end, and longer data is
            // kept whole. For example, 8 decoded bytes go into the first 8 of 11, and the last 3
            // are zero. Missing or invalid base64 throws, the exception is swallowed, and a fresh
            // array is used.
            int correctSize = 11;
            try
            {
                progressFlags = Convert.FromBase64String(flagsString);
                if (progressFlags.Length < correctSize)
                {
                    byte[] copyArray = new byte[correctSize];
                    Buffer.BlockCopy(progressFlags, 0, copyArray, 0, progressFlags.Length);
                    progressFlags = copyArray;
                }
            }
            catch { }
            if (progressFlags == null)
            {
                progressFlags = new byte[correctSize];
            }
            // Migration can call SetFlag, which writes into progressFlags, so the flags must
            // already exist at this point.
            if (version < saveProtocolVersion && version != -1)
            {
                Migration(json, version);
            }

            try
            {
                // PrepareToParseJSON records each section name, so the catch below can name the
                // section that failed.
                var dataCfg = PrepareToParseJSON(json, "cfg");
                
                Config.Load(dataCfg);
                
                var dataPlayer = PrepareToParseJSON(json, "player");
                
                PlayerState.Load(dataPlayer);

                var dataPerks = PrepareToParseJSON(json, "perks");
                
                Perk.Load(dataPerks);

                var dataQuests = PrepareToParseJSON(json, "quest");
                Quest.Load(dataQuests);

                var dataCars = PrepareToParseJSON(json, "cars");
                
                Car.Load(dataCars);

                // Paints, styling, wheels and vinyls are nested under "purchases", and actions and
                // resources under "premium". This matches the layout written by
                // GetProgressSaveData. The top-level "resources" is a separate section.
                Dictionary<string, object> purchases = DictionaryExtension.GetJSON(json, "purchases", 10);
                
                var paintsData = PrepareToParseJSON(purchases, "paints");
                
                Paint.Load(paintsData);

                var stlingData = PrepareToParseJSON(purchases, "styling");
                
                Styling.Load(stlingData);

                var wheelData = PrepareToParseJSON(purchases, "wheels");

                Wheels.Load(wheelData);

                var vinilsData = PrepareToParseJSON(purchases, "vinyls");
                
                DB.Cars.Aero.LayerPrefab.Load(vinilsData);

                Dictionary<string, object> premium = DictionaryExtension.GetJSON(json, "premium", 10);
                
                var premiunmDataActions = PrepareToParseJSON(premium, "actions");
                
                ShopAction.Load(premiunmDataActions);

                var premiumDataResources = PrepareToParseJSON(premium, "resources");
                ResourceMarket.Load(premiumDataResources);

                var chestsData = PrepareToParseJSON(json, "chests");
                
                Chest.Chest.Load(chestsData);

                var routuletData = PrepareToParseJSON(json, "roulette");
                RouletteDataManager.Load(routuletData);

                var immovablesData = PrepareToParseJSON(json, "immovables");
                DB.Immovables.Immovable.Load(immovablesData);

                var resourcesData = PrepareToParseJSON(json, "resources");
                
                Resource.Load(resourcesData);

                var boosterData = PrepareToParseJSON(json, "boosters");
                
                Booster.Load(boosterData);

                var collectionsData = PrepareToParseJSON(json, "collections");
                
                Storage.Load(collectionsData);

                var regionsData = PrepareToParseJSON(json, "regions");
                
                Region.Load(regionsData);

                var achivementsData = PrepareToParseJSON(json, "achivements");
                
                Achivement.Load(achivementsData);

                var statisticsData = PrepareToParseJSON(json, "stats");
                
                Statistics.Load(statisticsData);

                var connectionData = PrepareToParseJSON(json, "serverConnection");
                
                ConenctionMetaData.Load(connectionData);

                var crossPromoData = PrepareToParseJSON(json, "crossPromo");

                CrosspromoData.Load(crossPromoData);

                var metaData = PrepareToParseJSON(json, "metadata");

                GameMetaData.Load(metaData);
            }
            catch (Exception e)
            {
                // Reports the last section name and its JSON, then rethrows so the caller sees the
                // load fail.
                LanteTra.Develop.DevTools.Report("Save parsing error. Segment " + _lastParsedParam, string.Empty, LanteTra.Develop.ReportLevel.error);
                Metrics.LogError("Save Parsing Error. Segment " + _lastParsedParam + " Param: " + DataProcess.Json.Encode(_lastParcedJSON, false), e.StackTrace);
                Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", new MetricEventParam("parsing_error", new MetricEventParam(_lastParsedParam))));
                throw e;
            }

            // Holds the name of the step about to run, so the catch can name the one that threw.
            string checkStep = string.Empty;
            try
            {
                checkStep = "PS.UpdateMaxFuel";
                PlayerState.UpdateMaxFuel();
                checkStep = "PS.UpdateFuelRestoreTimeout";
                PlayerState.UpdateFuelRestoreTimeout();
                checkStep = "RegisterUpdatableObject";
                LanteTra.Application.RegisterUpdatableObject(new UpdatableObject(Update));
                checkStep = "Events.Manager.Unlock";
                Events.Manager.Unlock();
                checkStep = "Quests.InitQuests";
                Quest.InitQuests();
                checkStep = "Statistics.Init";
                Statistics.Init();
                checkStep = "Achivement.Init";
                Achivement.Init();
                checkStep = "Car.Init";
                Car.Init();
                checkStep = "Region.InitRegions";
                Region.InitRegions();
                checkStep = "Storage.Init";
                Storage.Init();
                checkStep = "Paint.Init";
                Paint.Init();
                checkStep = "Styling.Init";
                Styling.Init();
                checkStep = "Wheels.Init";
                Wheels.Init();
                checkStep = "Aero.Init";
                DB.Cars.Aero.Aerography.Init();
                checkStep = "Resource.Init";
                Resource.Init();
                checkStep = "Flags.Check";
                // Runs after Region.InitRegions because the checks read Region.Get(0).
                CheckProgressFlagsValues();
            }
            catch (Exception e)
            {
                LanteTra.Develop.DevTools.Report("Save Init exception " + checkStep, string.Empty, LanteTra.Develop.ReportLevel.error);
                Metrics.LogError("Save Init error. Segment:" + checkStep, e.StackTrace);
                Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", new MetricEventParam("init_error", new MetricEventParam(checkStep))));
                throw e;
            }

        }

        /// <summary>
        /// Fills in flags for saves whose first-region boss activity is complete, or has progress
        /// above 1, but that lack them. If either flag is missing, both are set. SetFlag on a bit
        /// that is already set still raises Progress_Changed and marks the save dirty.
        /// </summary>
        private static void CheckProgressFlagsValues()
        {
            if (!GetFlag(ProgressFlag.boostersUseAvailable) || !GetFlag(ProgressFlag.freeChestAvailable))
            {
                Region firstRegion = Region.Get(0);
                if (firstRegion.bossActivity.complited || firstRegion.bossActivity.progress_current > 1)
                {
                    SetFlag(ProgressFlag.boostersUseAvailable);
                    SetFlag(ProgressFlag.freeChestAvailable);
                    Debug.LogWarning("Нужно дать флаг!");
                }
            }

            // The legacy flag is set only when no training_FirstCrafting quest exists and the same
            // boss condition holds.
            if (!GetFlag(ProgressFlag.__Legacy__partition_available_upgrade_styling_wheels))
            {
                Quest questfirstCrafting = Quest.GetExisting(QuestID.training_FirstCrafting);
                if (questfirstCrafting == null)
                {
                    Region firstRegion = Region.Get(0);
                    if (firstRegion.bossActivity.complited || firstRegion.bossActivity.progress_current > 1)
                    {
                        SetFlag(ProgressFlag.__Legacy__partition_available_upgrade_styling_wheels);
                    }
                }
            }
        }

        /// <summary>
        /// The last section name and object fetched through PrepareToParseJSON. The error reports
        /// in Parse and Migration read them.
        /// </summary>
        private static string _lastParsedParam;
        private static Dictionary<string, object> _lastParcedJSON;

        /// <summary>
        /// Records the name and the fetched object for error reporting, then returns the object.
        /// </summary>
        private static Dictionary<string, object> PrepareToParseJSON(Dictionary<string, object> parent, string name)
        {
            _lastParsedParam = name;
            _lastParcedJSON = DictionaryExtension.GetJSON(parent, name, 10);
            return _lastParcedJSON;
        }

        /// <summary>
        /// Scratch notes keyed by string, read after each Region.Migration call. Migration creates
        /// the dictionary, and it is null again after a migration that completes.
        /// </summary>
        public static Dictionary<string, object> migrationParams = null;

        /// <summary>
        /// Steps add up: each step runs when fromVersion is below its number. For example,
        /// fromVersion 1015 runs 1016, 1017 and the last step. Below 1013 the whole JSON is cleared
        /// first, so every section loads from defaults. progressFlags was already decoded, so the
        /// flags survive the clear.
        /// </summary>
        private static void Migration(Dictionary<string, object> json, int fromVersion)
        {
            migrationParams = new Dictionary<string, object>(10);
            if (fromVersion < 1013)
            {
                json.Clear();
            }
            // Holds the step in progress, so the error report shows the from→to range that failed.
            int migrationVer = 0;
            try
            {
                migrationVer = 1014;

                if (fromVersion < migrationVer)
                {
                    Region.Migration(PrepareToParseJSON(json, "regions"), migrationVer);
                }

                migrationVer = 1015;

                if (fromVersion < migrationVer)
                {
                    Region.Migration(PrepareToParseJSON(json, "regions"), migrationVer);
                    Quest.Migration(PrepareToParseJSON(json, "quest"), migrationVer);
                }

                migrationVer = 1016;

                if (fromVersion < migrationVer)
                {
                    Region.Migration(PrepareToParseJSON(json, "regions"), migrationVer);
                }

                migrationVer = 1017;

                if (fromVersion < migrationVer)
                {
                    Region.Migration(PrepareToParseJSON(json, "regions"), migrationVer);

                    // Checked right after Region.Migration for 1017. When the key is present, the
                    // roulette flag is set.
                    if (migrationParams.ContainsKey("1017_need_open_ruolette"))
                    {
                        SetFlag(ProgressFlag.rouletteAvailable);
                    }
                }

                // The last step uses saveProtocolVersion, currently 1018, which matches the
                // "1018_" key read below.
                migrationVer = saveProtocolVersion;

                if (fromVersion < migrationVer)
                {
                    Region.Migration(PrepareToParseJSON(json, "regions"), migrationVer);

                    if (migrationParams.ContainsKey("1018_need_open_boosters"))
                    {
                        SetFlag(ProgressFlag.boostersUseAvailable);
                        SetFlag(ProgressFlag.freeChestAvailable);
                    }
                }
            }
            catch (Exception e)
            {
                LanteTra.Develop.DevTools.Report("Migratiopn error. Segment " + (fromVersion) + "->" + (migrationVer), string.Empty, LanteTra.Develop.ReportLevel.error);
                Metrics.LogError("Save Migration Error. Segment " + fromVersion + "->" + migrationVer + " Param: " + DataProcess.Json.Encode(_lastParcedJSON, false), e.StackTrace);
                Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", new MetricEventParam("migraton_" + migrationVer, new MetricEventParam(_lastParsedParam))));
                throw e;
            }

            migrationParams.Clear();
            migrationParams = null;
        }

        /// <summary>
        /// Update runs every tick, but the rest of its body runs once for each new value of
        /// Application.localTime.
        /// </summary>
        private static int lastCheckTime;
        private static bool needSaving = false;
        private static int lastSavingTime = 0;
        private static void Update(float dt)
        {
            // Runs on every call, before the once-per-time-value check.
            Car.ManagerUpdate();

            if (lastCheckTime == LanteTra.Application.localTime)
            {
                return;
            }
            lastCheckTime = LanteTra.Application.localTime;

            // Writes when progress is dirty, more than 15 time units have passed since the last
            // write, and no atomic transaction is open. With lastSavingTime 100, a localTime of
            // 116 saves (100 < 101). A localTime of 115 does not (100 < 100 is false).
            if (needSaving && lastSavingTime < LanteTra.Application.localTime - 15 && !atomicTransaction)
            {
                SaveToDisk();
            }
            PlayerState.Update();
            Statistics.Update();
            Chest.Chest.Update();
            ShopAction.UpdateManager();
            ResourceMarket.Update();
            Region.UpdateCycle();
        }

        /// <summary>
        /// Only marks progress dirty. Update writes it later, under the 15-unit throttle.
        /// </summary>
        public static void Save()
        {
            needSaving = true;
        }

        /// <summary>
        /// Sets lastSavingTime to 0, so the next Update tick writes once localTime is above 15. At
        /// localTime 10, 0 &lt; -5 is false, so there is no write yet.
        /// </summary>
        public static void ForseSave()
        {
            needSaving = true;
            lastSavingTime = 0;
        }

        /// <summary>
        /// Writes at once, even inside an atomic transaction, where it only warns. Returns the
        /// encoded bytes that were written.
        /// </summary>
        public static byte[] ImmediatelySave()
        {
            needSaving = true;
            lastSavingTime = 0;
            if (atomicTransaction)
            {
                LanteTra.Develop.DevTools.Report("Try immidiate save while atomic transaction", string.Empty, LanteTra.Develop.ReportLevel.warning);
            }
            return SaveToDisk();
        }

        /// <summary>
        /// The routine runs after the next SaveToDisk write. It needs the queue that LoadFromDisk
        /// creates.
        /// </summary>
        public static void ExecuteAfterSave(Action routine)
        {
            executeAfterSave.Enqueue(routine);
        }

        /// <summary>
        /// A single bool, not a counter. Nested Begin calls end at the first End.
        /// </summary>
        private static bool atomicTransaction = false;

        public static void BeginAtomicTransaction()
        {
            atomicTransaction = true;
        }

        public static void EndAtomicTransaction()
        {
            // Ends the transaction and writes at once, whether or not anything was marked dirty.
            atomicTransaction = false;
            SaveToDisk();
        }

        /// <summary>
        /// Builds the JSON by hand. Each subsystem's Save appends its own value after the key
        /// written here. The keys match what Parse reads, in a different order, which JSON objects
        /// permit. The text is then XORed with the same key cycle as ParseBinaryToJSON, so the two
        /// round-trip.
        /// </summary>
        public static byte[] GetProgressSaveData()
        {
            Debug.Log("GetProgressSaveData start");
            StringBuilder data = new StringBuilder(15000);
            data.Append('{');
            {
                data.Append("\"common\":{");
                data.Append("\"version\":").Append(saveProtocolVersion);
                data.Append("}");

                data.Append("\n,\"player\":");
                PlayerState.Save(data);

                data.Append("\n,\"cars\":");
                Car.Save(data);

                data.Append("\n,\"quest\":");
                Quest.Save(data);

                data.Append("\n,\"achivements\":");
                Achivement.Save(data);

                data.Append("\n,\"regions\":");
                Region.Save(data);

                data.Append("\n,\"collections\":");
                Storage.Save(data);

                data.Append("\n,\"purchases\":{");
                data.Append("\n\"paints\":");
                Paint.Save(data);
                data.Append("\n,\"styling\":");
                Styling.Save(data);
                data.Append("\n,\"wheels\":");
                Wheels.Save(data);
                data.Append("\n,\"vinyls\":");
                DB.Cars.Aero.LayerPrefab.Save(data);
                data.Append("}");

                data.Append("\n,\"premium\":{");
                data.Append("\n\"actions\":");
                ShopAction.Save(data);
                data.Append("\n,\"resources\":");
                ResourceMarket.Save(data);
                data.Append("}");

                data.Append("\n,\"chests\":");
                Chest.Chest.Save(data);

                data.Append("\n,\"roulette\":");
                RouletteDataManager.Save(data);

                data.Append("\n,\"immovables\":");
                DB.Immovables.Immovable.Save(data);

                data.Append("\n,\"resources\":");
                Resource.Save(data);

                data.Append("\n,\"boosters\":");
                Booster.Save(data);

                data.Append("\n,\"cfg\":");
                Config.Save(data);

                data.Append("\n,\"perks\":");
                Perk.Save(data);

                data.Append("\n,\"stats\":");
                Statistics.Save(data);

                data.Append("\n,\"metadata\":");
                GameMetaData.Save(data);

                data.Append("\n,\"serverConnection\":");
                ConenctionMetaData.Save(data);

                data.Append("\n,\"crossPromo\":");
                CrosspromoData.Save(data);

                // The flag bytes go in as a quoted base64 string, which Parse decodes back into
                // progressFlags.
                data.Append("\n,\"progress\":\"").Append(Convert.ToBase64String(progressFlags)).Append("\"");
            }
            data.Append('}');

            byte[] bytes = UTFnoBOM.GetBytes(data.ToString());
            int keyLength = encodeKey.Length;
            for (var j = 0; j < bytes.Length; j++)
            {
                byte keyByte = encodeKey[j % keyLength];
                bytes[j] ^= keyByte;
            }
            return bytes;
        }

        /// <summary>
        /// Deletes only progress.sav, leaving last_success.sav and the slot files. It also switches
        /// the cloud-save preference off. Nothing loaded in memory is changed.
        /// </summary>
        public static void ResetProgress()
        {
            string fileName = Path.Combine(profileDirectory, "progress.sav");
            File.Delete(fileName);
            PlayerPrefs.SetString("system.CloudSave", "off");
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Clears needSaving so a pending autosave does not overwrite the copied file. Memory is
        /// not reloaded here. A missing slot file leaves progress.sav as it was.
        /// </summary>
        public static void RestoreFromSlot(int slotIndex)
        {
            needSaving = false;
            string slotFileName = Path.Combine(profileDirectory, "test_slot_" + slotIndex + ".sav");
            string localFileName = Path.Combine(profileDirectory, "progress.sav");
            if (File.Exists(slotFileName))
            {
                File.Copy(slotFileName, localFileName, true);
            }
        }

        /// <summary>
        /// Writes to the slot through the two-argument WriteAction. That leaves needSaving set,
        /// does not bump the revision, and does not run after-save callbacks.
        /// </summary>
        public static void SaveToslot(int slotIndex)
        {
            byte[] data = GetProgressSaveData();
            WriteAction(data, "test_slot_" + slotIndex + ".sav");
        }

        /// <summary>
        /// Clears needSaving, then copies the last file that decoded cleanly over progress.sav,
        /// when that file exists. Memory is not reloaded.
        /// </summary>
        public static void RestoreLastSave()
        {
            needSaving = false;
            string slotFileName = Path.Combine(profileDirectory, "last_success.sav");
            string localFileName = Path.Combine(profileDirectory, "progress.sav");
            if (File.Exists(slotFileName))
            {
                File.Copy(slotFileName, localFileName, true);
            }
        }

        /// <summary>
        /// Bumps the revision before serializing, so the written data carries the new revision. The
        /// loop count is taken once at the start, so callbacks queued during the loop wait for the
        /// next save. If a callback throws, the loop stops and the rest stay queued.
        /// </summary>
        private static byte[] SaveToDisk()
        {
            lastSavingTime = LanteTra.Application.localTime;
            GameMetaData.cloudSave.IncrementRevision();
            byte[] data = GetProgressSaveData();
            WriteAction(data);
            try
            {
                for (int count = executeAfterSave.Count; count> 0; count--)
                {
                    executeAfterSave.Dequeue().Invoke();
                }
            }
            catch (Exception e)
            {
                LanteTra.Develop.DevTools.Report("After Save routine exception", "Exception :" + e.Message + "\nStack:" + e.StackTrace, LanteTra.Develop.ReportLevel.error);
            }
            
            return data;
        }

        /// <summary>
        /// Expects plain UTF-8 JSON bytes and XORs the caller's array in place, then writes
        /// progress.sav. It does not bump the revision or run callbacks.
        /// </summary>
        public static void EncodeAndSave(byte[] data)
        {
            int keyLength = encodeKey.Length;
            for (var j = 0; j < data.Length; j++)
            {
                byte keyByte = encodeKey[j % keyLength];
                data[j] ^= keyByte;
            }
            WriteAction(data);
        }

        private static void WriteAction(byte[] data, string fileName)
        {
            string progressFile = Path.Combine(profileDirectory, fileName);
            File.WriteAllBytes(progressFile, data);
        }
        /// <summary>
        /// Only this overload clears needSaving, so only writes to progress.sav count as saving.
        /// </summary>
        private static void WriteAction(byte[] data)
        {
            string progressFile = Path.Combine(profileDirectory, "progress.sav");
            File.WriteAllBytes(progressFile, data);
            needSaving = false;
        }


        /// <summary>
        /// The flag id picks byte id / 8 and bit id % 8. Id 13 gives byte 1, bit 5, mask 0x20. Ids
        /// must be below 8 times the array length.
        /// </summary>
        public static bool GetFlag(ProgressFlag flag)
        {
            int id = (int)flag;
            int byteid = id / 8;
            int bitId = id % 8;
            return (progressFlags[byteid] & (1 << bitId)) != 0;
        }

        /// <summary>
        /// Always raises Progress_Changed and marks the save dirty, even when the bit was already
        /// set.
        /// </summary>
        public static void SetFlag(ProgressFlag flag)
        {
            int id = (int)flag;
            int byteid = id / 8;
            int bitId = id % 8;
            progressFlags[byteid] |= (byte)(1 << bitId);
            DB.Events.Manager.Progress_Changed(flag);
            Save();
        }

        /// <summary>
        /// Same bit math on a caller-owned array, with no event and no save.
        /// </summary>
        public static void SetFlag(byte[] flagContainer, ProgressFlag flag)
        {
            int id = (int)flag;
            int byteid = id / 8;
            int bitId = id % 8;
            flagContainer[byteid] |= (byte)(1 << bitId);
        }

        public static void ClearFlag(byte[] flagContainer, ProgressFlag flag)
        {
            int id = (int)flag;
            int byteid = id / 8;
            int bitId = id % 8;
            // For bitId 3 the mask is 0x08, and ANDing with ~mask (0xF7) clears only that bit.
            byte mask = (byte)(1 << bitId);
            flagContainer[byteid] &= (byte)(~mask);
        }
    }

}

namespace DB.Progress.MetaData
{
    /// <summary>
    /// Load builds new instances of every record each time it runs. Save reads them, so Save needs
    /// an earlier Load.
    /// </summary>
    public static class GameMetaData
    {
        private static CloudSave _cloudSave;
        private static GameRate _rateGame;
        private static FuelAdvertisement _fuelAdvertisementRequest;
        private static FeatureInfo _featureReference;
        public static Milestones _milestones;
        private static LivetimeValue _liveTimeValue;
        private static AB_Testing _abTesting;

        public static CloudSave cloudSave
        {
            get
            {
                return _cloudSave;
            }
        }

        public static GameRate rateGame
        {
            get { return _rateGame; }
        }

        public static FuelAdvertisement fuelAdvertisementRequest
        {
            get { return _fuelAdvertisementRequest; }
        }

        public static FeatureInfo featureReference
        {
            get { return _featureReference; }
        }

        public static Milestones milestones
        {
            get { return _milestones; }
        }
        public static LivetimeValue liveTimeValue
        {
            get { return _liveTimeValue; }
        }

        /// <summary>
        /// The player's A/B test group and the switches it sets. A save without one gets a group
        /// drawn from 0 to 9, which is saved with it.
        /// </summary>
        public static AB_Testing abTesting
        {
            get { return _abTesting; }
        }

        /// <summary>
        /// Each record reads its own key, and a missing key falls back to that record's own
        /// defaults.
        /// </summary>
        public static void Load(Dictionary<string, object> json)
        {
            _cloudSave = new CloudSave();
            _cloudSave.Load(DictionaryExtension.GetJSON(json, "cloudSave", 10));
            _rateGame = new GameRate();
            _rateGame.Load(DictionaryExtension.GetJSON(json, "rate", 10));
            _fuelAdvertisementRequest = new FuelAdvertisement();
            _fuelAdvertisementRequest.Load(DictionaryExtension.GetJSON(json, "fuelWindowAdv", 10));
            _featureReference = new FeatureInfo();
            _featureReference.Load(DictionaryExtension.GetJSON(json, "feature", 10));
            _milestones = new Milestones();
            _milestones.Load(DictionaryExtension.GetJSON(json, "milestones", 10));
            _liveTimeValue = new LivetimeValue();
            _liveTimeValue.Load(DictionaryExtension.GetJSON(json, "ltv", 10));
            _abTesting = new AB_Testing();
            _abTesting.SetTestGroup(DictionaryExtension.GetInt(json, "ab", UnityEngine.Random.Range(0, 10)));
        }

        /// <summary>
        /// Writes the keys that Load reads. "ab" is a plain integer.
        /// </summary>
        public static void Save(StringBuilder stream)
        {
            stream.Append('{');
            stream.Append("\"cloudSave\":");
            _cloudSave.Save(stream);
            stream.Append(",\"rate\":");
            _rateGame.Save(stream);
            stream.Append(",\"fuelWindowAdv\":");
            _fuelAdvertisementRequest.Save(stream);
            stream.Append(",\"feature\":");
            _featureReference.Save(stream);
            stream.Append(",\"milestones\":");
            _milestones.Save(stream);
            stream.Append(",\"ltv\":");
            _liveTimeValue.Save(stream);
            stream.Append(",\"ab\":").Append(_abTesting.testGroup);
            stream.Append('}');
        }
    }

    /// <summary>
    /// Revision counters for cloud saving. SaveToDisk adds one to currentRevision on every write to
    /// progress.sav. All three values default to 1 when missing.
    /// </summary>
    public class CloudSave
    {
        private int _rootRevision;
        private int _currentRevision;
        private int _lastCloudSave;

        public int rootRevision
        {
            get { return _rootRevision; }
            set { _rootRevision = value; }
        }

        public int currentRevision
        {
            get { return _currentRevision; }
        }

        public void IncrementRevision()
        {
            _currentRevision++;
        }

        public int lastCloudSave
        {
            get { return _lastCloudSave; }
            set { _lastCloudSave = value; }
        }

        public void Load(Dictionary<string, object> json)
        {
            _rootRevision = DictionaryExtension.GetInt(json, "rootRevision", 1);
            _currentRevision = DictionaryExtension.GetInt(json, "currentRevision", 1);
            _lastCloudSave = DictionaryExtension.GetInt(json, "lastCloudSave", 1);
        }

        public void Save(StringBuilder stream)
        {
            stream.Append('{');
            stream.Append("\"rootRevision\":").Append(_rootRevision);
            stream.Append(",\"currentRevision\":").Append(_currentRevision);
            stream.Append(",\"lastCloudSave\":").Append(_lastCloudSave);
            // The device model goes in as base64 through EscapeString. Load does not read it back.
            stream.Append(",\"device\":\"").Append(GameProgress.EscapeString(UnityEngine.SystemInfo.deviceModel)).Append('"');
            stream.Append('}');
        }
    }

    /// <summary>
    /// The last rate request time and the rate state. A missing lastRequest gives -7200, and a
    /// missing state gives requestIsNotAvailable.
    /// </summary>
    public class GameRate
    {
        private int _lastRateRequest;
        private RateState _state;

        public int lastRateRequest
        {
            get { return _lastRateRequest; }
            set { _lastRateRequest = value; }
        }

        public RateState state
        {
            get { return _state; }
            set { _state = value; }
        }

        public void Load(Dictionary<string, object> json)
        {
            _lastRateRequest = DictionaryExtension.GetInt(json, "lastRequest", -7200);
            _state = (RateState)DictionaryExtension.GetInt(json, "state", (int)RateState.requestIsNotAvailable);
        }

        public void Save(StringBuilder stream)
        {
            stream.Append('{');
            stream.Append("\"lastRequest\":").Append(_lastRateRequest);
            stream.Append(",\"state\":").Append((int)_state);
            stream.Append('}');
        }
    }

    /// <summary>
    /// ResetCooldown stores the current Statistics.ingameTime. A missing value loads as -7200.
    /// </summary>
    public class FuelAdvertisement
    {
        private int _lastRateRequest;

        public int lastRateRequest
        {
            get { return _lastRateRequest; }
        }

        public void ResetCooldown()
        {
            _lastRateRequest = Statistics.ingameTime;
        }

        public void Load(Dictionary<string, object> json)
        {
            _lastRateRequest = DictionaryExtension.GetInt(json, "lastRequest", -7200);
        }

        public void Save(StringBuilder stream)
        {
            stream.Append('{');
            stream.Append("\"lastRequest\":").Append(_lastRateRequest);
            stream.Append('}');
        }
    }

    public class Milestones
    {
        public string lastAchived { get; private set; }

        /// <summary>
        /// Acts only when the name differs from the last one stored, so repeats are ignored. Only
        /// one name is kept, so the sequence A, B, A reports A a second time.
        /// </summary>
        public void Reach(string name)
        {
            if (name != lastAchived)
            {
                lastAchived = name;
                Metrics.ReportMilestone(name);
                Social_Controller.active.CommitMilestone(name);
            }
        }

        public void Load(Dictionary<string, object> json)
        {
            // A missing name loads as "???", and Save also writes "???" for null.
            lastAchived = DictionaryExtension.GetString(json, "lastAchived", "???");
        }

        public void Save(StringBuilder stream)
        {
            stream.Append('{');
            stream.Append("\"lastAchived\":\"").Append(lastAchived ?? "???").Append('"');
            stream.Append('}');
        }
    }
}
