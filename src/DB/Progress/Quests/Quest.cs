/*
 * Keeps the player's quests: each Quest owns an array of QuestStep objects, averages their
 * progress, and moves from in progress to completed, finished or canceled, raising onStateChanged
 * on every change. A static list holds the active quests, and a static ulong bit mask records
 * which quest ids were ever completed. Load rebuilds both and Save writes them back. After Load,
 * InitQuests must run so unfinished steps bind their game events, while AddQuest inits a new quest
 * at once. When the last step completes, StepComplited calls Complite, which sets the mask bit;
 * Finish later applies rewards and removes the quest.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using System;

using LanteTra;
using LanteTra.Common;
using LanteTra.DataProcess;
using LanteTra.Develop;

// using DB.Common; (no such namespace in this version)
using DB.GUI;
using DB.Events;
using DB.Progress.Quests.Training;

namespace DB.Progress.Quests
{
    public abstract class Quest
    {
        /// <summary>
        /// Raised from the state setter on every assignment, even when the new state equals the old
        /// one.
        /// </summary>
        public event Action<Quest> onStateChanged;//все подписаные будут обновляться при изменении состояния сценария

        /// <summary>
        /// Raised whenever any step reports progress, through StepProgressChanged, which SetSteps
        /// subscribes to each step.
        /// </summary>
        public event Action<Quest> onProgressChanged;//событие изменения общего прогресса всего скруипта - влияет на порядок следования сценариев

        /// <summary>
        /// Holds the localized text for the key given to SetName, not the key itself; null until
        /// SetName runs.
        /// </summary>
        public string name { get; private set; }// название этого скрипта
        public readonly QuestID id; // айдишник сценария
        /// <summary>
        /// Silent quests are removed from the active list inside Complite; non-silent ones stay
        /// listed after completion until Finish or Cansel removes them.
        /// </summary>
        public readonly bool silent;// не отображать на карте, просто добавить это задание в список и тихо ждать, когда оно выполнится
        public readonly QuestType questType;//тип сценария - нужен для сортировки отображения
        /// <summary>
        /// Backing field for state; preority reads it directly, and writes go through the setter so
        /// the event fires.
        /// </summary>
        QuestState _state;
        /// <summary>
        /// Filled by SetSteps and may stay null; the loops below check for null, except
        /// StepComplited, which is reached from a step.
        /// </summary>
        public QuestStep[] steps;//список условий для выполнения
        public ProgressReward[] rewards;//список наград

        /// <summary>
        /// Shared by all quests and null until the first Load, so every static accessor below needs
        /// Load to have run first.
        /// </summary>
        protected static List<Quest> activeQuests;//список активных сценариев
        /// <summary>
        /// Five ulongs created by Load; an id maps to element id / 100 and bit id % 100, see
        /// SetComplited.
        /// </summary>
        static ulong[] complitedMask;//массив где каждый бит отвечает за выполнение конкретного сценария

        public Quest(QuestID id, QuestType questType, bool silent)
        {
            this.id = id;
            this.silent = silent;
            this.questType = questType;
            // No handler can be attached before construction ends, so this assignment raises
            // nothing.
            state = QuestState.intProgress;
        }

        protected Quest SetName(string name)
        {
            // The argument is a localization key, and only the translated string is stored.
            this.name = Localization.GetString(name);
            return this;
        }

        /// <summary>
        /// set script step and bind his events
        /// </summary>
        /// <param name="steps">script steps</param>
        /// <returns>this</returns>
        protected Quest SetSteps(params QuestStep[] steps)
        {
            this.steps = steps;
            // Each step's progress change is forwarded as this quest's onProgressChanged, so
            // listeners that order quests see step-level updates.
            foreach (var step in this.steps)
                step.onProgressChanged += StepProgressChanged;
            return this;
        }

        protected Quest SetReward(params ProgressReward[] rewards)
        {
            this.rewards = rewards;
            return this;
        }

        public QuestState state
        {
            get { return _state; }
            private set
            {
                // Stored before raising the event so handlers read the new value through state.
                _state = value;
                if (onStateChanged != null)
                    onStateChanged(this);
            }
        }

        public float progress
        {
            get
            {
                // Completed quests report 1 whatever their steps say; otherwise the result is the
                // mean of step progress, e.g. steps at 0.5 and 1 give (0.5 + 1) / 2 = 0.75.
                if (state == QuestState.complited)
                    return 1;
                if (steps == null)
                    return 0;

                float prg = 0;
                foreach (var step in steps)
                    prg += step.progress;
                return prg / steps.Length;
            }
        }

        public int preority
        {
            get
            {
                // Only the completed state gets the fixed 150; every other state, including
                // finished and canceled, uses the numeric value of questType.
                if (_state == QuestState.complited)//выполненные не нужны
                    return 150;
                return (int)questType;
            }
        }

        void StepProgressChanged(QuestStep step)
        {
            // The step argument is not passed on; listeners get the quest and read progress
            // themselves.
            if (onProgressChanged != null)
                onProgressChanged(this);
        }


        #region SAVE.LOAD.SETUP



        /// <summary>
        /// Parse json for script load from save (progress). json contain only progress of script
        /// </summary>
        /// <param name="json"></param>
        public virtual void ParceJSON(Dictionary<string, object> json)
        {
            // Quests without steps keep their constructor state, in progress, whatever the save
            // holds.
            if (steps != null)
            {
                var stepsJson = json.GetArray("step", 1);
                bool completeStatus = true;
                for (int i = 0; i < steps.Length; i++)
                {
                    var step = steps[i];
                    // Indexes past the saved array fall back to "{}", so a step with no saved data
                    // parses an empty object.
                    step.ParceJSON(stepsJson.GetJSON(i, "{}"));
                    // Every step must be complete for the quest to turn completed; with a
                    // zero-length steps array the loop never runs and the quest is marked
                    // completed.
                    completeStatus &= step.complited;
                }

                // Only the state changes here; the mask is restored from the compl array in Load,
                // and Manager is not notified.
                if (completeStatus)
                    state = QuestState.complited;
            }
        }

        public virtual void AfterCreate()
        {
            // Only AddQuest(Quest) calls this, after Init, so quests restored by Load never get
            // AfterCreate.
            if (steps != null)
                foreach (var step in steps)
                    step.AfterCreate();
        }

        public virtual void Init()
        {
            // Binds game events only for steps not yet complete. Called by InitQuests after Load,
            // or by AddQuest for a new quest.
            if (steps != null)
                foreach (var step in steps)
                    if (!step.complited)
                        step.BindEvents();
        }

        /// <summary>
        /// Cancel script and remove it from the list
        /// </summary>
        public virtual void Cansel()
        {
            // State changes before removal, so onStateChanged handlers still see the quest in the
            // active list.
            state = QuestState.canceled;
            RemoveScript(this);
        }
        
        /// <summary>
        /// Complite script on map. but toast or silent hide.after that you may get reward for script and activate finish
        /// </summary>
        public virtual void Complite()
        {
            // A second Complite on the same object is logged and does the usual cleanup (silent
            // removal, unbinding steps), then throws.
            if(state == QuestState.complited)
            {
                Metrics.LogEvent("issue", new MetricEventParam("quest", new MetricEventParam("multiplyComplitedSingle", (int)id)));
                if (silent)
                    RemoveScript(this);
                UnbundStepEvents();
                throw new System.Exception("Complite already complited script " + (int)id);
            }
            // Set before the mask check, so the throwing path below also leaves the quest
            // completed.
            state = QuestState.complited;
            // The bit can already be set by another instance with the same id; that case is logged
            // and throws the same way, and the mask stays as it was.
            if (GetComplited(id))
            {
                Metrics.LogEvent("issue", new MetricEventParam("quest", new MetricEventParam("multiplyComplitedMany", (int)id)));
                if (silent)
                    RemoveScript(this);
                UnbundStepEvents();
                throw new System.Exception("Complite already complited script " + (int)id);
            }
            // Normal path: steps stop listening, silent quests leave the list, the id is recorded
            // in the mask, then Manager is told. Non-silent quests stay listed for Finish.
            UnbundStepEvents();
            if (silent)
                RemoveScript(this);
            SetComplited(id);
            Manager.Script_Comlited(this);

            Metrics.LogEvent("quests", new MetricEventParam("_complited", id.ToString()));//update metrics
        }

        void UnbundStepEvents()
        {
            // Calls UnbindEvents on every step, complete or not.
            if (steps != null)
                foreach (var step in steps)
                    step.UnbindEvents();
        }

        /// <summary>
        /// Receiving a reward and remove the script from list. on reward pressed.
        /// </summary>
        public virtual void Finish()
        {
            // Only a completed quest can be finished; other states return quietly, so a repeat
            // call after finished does nothing.
            if (state != QuestState.complited)
                return;
            state = QuestState.finished;
            // Rewards are applied in array order before removal; RemoveScript then forces a save.
            if (rewards != null)
                foreach (var reward in rewards)
                    reward.ApplayReward();
            RemoveScript(this);
        }

        public void StepComplited(QuestStep complitedStep)//вызывается каждым сценарием. если кол-во сделанных сценариев == кол-ву сценариев - вызывается Complete
        {
            // Scans all steps on each call instead of counting. With three steps of which two are
            // done, isAllComplited stays false and only the step toast shows.
            bool isAllComplited = true;
            foreach (var step in steps)
            {
                if (!step.complited)
                    isAllComplited = false;
            }
            if (isAllComplited)
            {
                // Completed or finished quests skip Complite, so a late step completion shows no
                // toast.
                if (_state != QuestState.complited &&
                    _state != QuestState.finished)//quest just finished (all steps is complited)
                {
                    // If Complite throws, the total toast is not shown and the exception reaches
                    // the step's Complited call.
                    Complite();
                    ToastMessage.Create(Localization.GetFormatetString("quest.toast.complited.total", name), ToastIcon.quest);
                }
            }
            else
            {
                ToastMessage.Create(Localization.GetFormatetString("quest.toast.complited.step", name), ToastIcon.quest);
            }
        }

        //helper
        public bool removed { get; private set; }

        /// <summary>
        /// Called on remove from activeQuest list
        /// </summary>
        protected virtual void Remove()
        {
            // Marks the object so holders of a reference can tell it left the active list; set by
            // RemoveScript and by Load for quests from an earlier load.
            removed = true;
        }

        #endregion
        protected virtual void ToJSON(StringBuilder stream)
        {
            // Writes members only, without surrounding braces, e.g. "id":305,"step":[{...},{...}];
            // Save adds the braces. Each step writes its own members inside the braces added here,
            // in the shape ParceJSON reads back.
            stream.Append("\"id\":").Append((int)id);
            if (steps != null)
            {
                stream.Append(",\"step\":[");
                for (int i = 0; i < steps.Length; i++)
                {
                    var step = steps[i];
                    if (i != 0)
                        stream.Append(",{");
                    else
                        stream.Append('{');
                    step.ToJSON(stream);
                    stream.Append('}');
                }
                stream.Append("]");
            }
        }

        #region STATIC

        #region METHODS
        public static void Migration(Dictionary<string, object> root, int toToVersion)
        {
            // Edits the raw save dictionary. For the 1015 case with a non-zero migration flag, it
            // appends entries holding only ids 300 and 301 to "list", so Load creates those quests
            // and their steps parse from the "{}" fallback.
            switch (toToVersion)
            {
                case 1015:
                    if (GameProgress.migrationParams.GetInt("1015_need_add_region3_quests") != 0)
                    {
                        var quests = root.GetArray("list");
                        quests.Add(Json.Parse("{\"id\":300}"));
                        quests.Add(Json.Parse("{\"id\":301}"));
                    }
                    break;
            }
        }

        /// <summary>
        /// Loading scripts from save (progress)
        /// </summary>
        /// <param name="root"></param>
        public static void Load(Dictionary<string, object> root)
        {
            // The quests of a progress parsed before (a restart, another profile) stop listening to
            // the game's events: only the loaded profile's quests act on them.
            if (activeQuests != null)
                foreach (var script in activeQuests)
                {
                    script.UnbundStepEvents();
                    script.Remove();
                }
            // A new list replaces the old one, so quests from an earlier load are no longer
            // reachable through the static accessors.
            activeQuests = new List<Quest>(10);
            List<object> list = root.GetArray("list", 10);
            //COLLECT COMPLITED
            complitedMask = new ulong[5];
            for (int i = 0; i < list.Count; i++)
            {
                var parcedScript = list.GetJSON(i, null);

                // Entries without an id read 0. Create throws for ids with no case, which ends
                // Load at that entry.
                var type = (QuestID)parcedScript.GetInt("id", 0);

                //CREATE & PARSE

                var script = Create(type);
                // Parsing may mark the quest completed, but it still goes into the active list.
                script.ParceJSON(parcedScript);

                //ADD TO LIST
                AddQuestNoInit(script);
            }
            

            // Only the first five saved values are read; missing ones become 0 and extra ones are
            // ignored.
            List<object> complited = root.GetArray("compl", 5);
            for (int i = 0; i < complitedMask.Length; i++)
                complitedMask[i] = complited.GetUlong(i, 0);

            // When training_GameBagin is not marked completed and no CareerBegin came from the
            // list, one is added uninitialized like the loaded quests, so InitQuests binds it too.
            if (GetComplited(QuestID.training_GameBagin) == false &&
                GetExisting<CareerBegin>() == null)
            {          
                AddQuestNoInit(new CareerBegin());
            }
        }

        public static void InitQuests()
        {
            // Must follow Load. Each quest has its own try, so a failing Init is reported to
            // Metrics and DevTools and the remaining quests still bind.
            foreach (var script in activeQuests)
            {
                try
                {
                    script.Init();
                }
                catch (Exception ex)
                {
                    Metrics.LogEvent("issue", new MetricEventParam("quest", new MetricEventParam("init", new MetricEventParam(((int)script.id).ToString(), ex.Message))));
                    Metrics.LogError("Quest " + (int)script.id + " Init error " + ex.Message, ex.StackTrace);
                    DevTools.Report("Quest " + (int)script.id + " Init error: " + ex.Message, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Saving progress to stream (pattern srtng)
        /// </summary>
        /// <param name="stream"></param>
        public static void Save(StringBuilder stream)
        {
            // Output shape is {"list":[{quest},...],"compl":[m0,m1,m2,m3,m4]}, using the keys Load
            // reads. Completed but unfinished quests are still in the list and are saved with
            // their steps.
            stream.Append('{');

            stream.Append("\"list\":[");
            for (int i = 0; i < activeQuests.Count; i++)
            {
                var script = activeQuests[i];
                if (i != 0)
                    stream.Append(',');

                stream.Append('{');
                script.ToJSON(stream);
                stream.Append('}');
            }
            stream.Append(']');

            stream.Append(",\"compl\":[");
            for (int i = 0; i < complitedMask.Length; i++)
            {
                if (i != 0)
                    stream.Append(',');
                stream.Append(complitedMask[i]);
            }
            stream.Append(']');

            stream.Append('}');
        }
        #endregion

        public static Quest Create(QuestID id)
        {
            // Maps each id to a new instance of its class without adding it to the active list;
            // ids with no case throw.
            Quest script = null;
            switch (id)
            {
                //training
                case QuestID.training_GameBagin: script = new CareerBegin(); break;
                case QuestID.training_FirstRace: script = new FirstRace(); break;
                case QuestID.training_FirstCar: script = new FirstCar(); break;
                case QuestID.training_LevelUp: script = new LevelUp(); break;
                case QuestID.training_LadderRace: script = new Ladder(); break;
                case QuestID.training_FirstQuest: script = new FirstQuest(); break;
                case QuestID.training_GlobalScript: script = new GloabelTrainingScript(); break;
                case QuestID.training_Tuning: script = new Tuning(); break;
                case QuestID.training_FirstBoss: script = new FirstBoss(); break;
                case QuestID.training_FirstFreeChest: script = new FirstFreeChest(); break;
                case QuestID.training_FirstBoss_2: script = new FirstBoss_2(); break;
                case QuestID.training_FirstCrafting: script = new FirstCrafting(); break;
                case QuestID.training_FirstEvent: script = new FirstEvent(); break;
                case QuestID.training_LastBoss: script = new LastBoss(); break;
                case QuestID.training_FirstRandomChest: script = new FirstRandomChest(); break;
                case QuestID.training_Migration_12: script = new Migration_12(); break;
                //region 1
                case QuestID.region_1_RandomWin_1: script = new Region_1.RandomWin_1(); break;
                case QuestID.region_1_DragTime_1: script = new Region_1.DragTime(); break;
                case QuestID.region_1_CarStyling: script = new Region_1.CarStyling(); break;
                case QuestID.region_1_TireHeating_1: script = new Region_1.TireHeating_1(); break;
                case QuestID.region_1_BestSwitching_1: script = new Region_1.BestSwitching_1(); break;
                case QuestID.region_1_BestStarting_1: script = new Region_1.BestStarting_1(); break;
                case QuestID.region_1_WinExpert_1: script = new Region_1.ExpertWin_1(); break;
                case QuestID.region_1_FinishQuest: script = new Region_1.FinishQuest(); break;
                //region 2
                case QuestID.region_2_Scenario: script = new Region_2.Region_2_Scenario(); break;
                case QuestID.region_2_WinAtRow: script = new Region_2.WinAtRow(); break;
                case QuestID.region_2_OpenChest: script = new Region_2.OpenChest(); break;
                case QuestID.region_2_TireHeating: script = new Region_2.TireHeating(); break;
                case QuestID.region_2_ExpertShifting: script = new Region_2.ExpertShifting(); break;
                case QuestID.region_2_Collector: script = new Region_2.Collector(); break;
                case QuestID.region_2_Perfectionist: script = new Region_2.Perfectionist(); break;
                case QuestID.region_2_Handicap: script = new Region_2.Handicap(); break;
                case QuestID.region_2_Spender: script = new Region_2.Spender(); break;
                case QuestID.region_2_NeckAndNeck: script = new Region_2.NeckAndNeck(); break;
                case QuestID.region_2_Supershifter: script = new Region_2.Supershifter(); break;
                case QuestID.region_2_Reaction: script = new Region_2.Reaction(); break;
                case QuestID.region_2_HalfmileExpert: script = new Region_2.HalfmileExpert(); break;
                case QuestID.region_2_ExpertBoosters: script = new Region_2.ExpertBoosters(); break;
                case QuestID.region_2_PerfectRace: script = new Region_2.PerfectRace(); break;
                case QuestID.region_2_Patience: script = new Region_2.Tolerance(); break;
                //region 3
                case QuestID.region_3_Scenario: script = new Region_3.Region_3_Scenario(); break;
                case QuestID.region_3_ThroughHardship: script = new Region_3.ThroughHardship(); break;
                case QuestID.region_3_quest_302: script = new Region_3.Quest_302(); break;
                case QuestID.region_3_quest_303: script = new Region_3.Quest_303(); break;
                case QuestID.region_3_quest_304: script = new Region_3.Quest_304(); break;
                case QuestID.region_3_quest_305: script = new Region_3.Quest_305(); break;
                case QuestID.region_3_quest_306: script = new Region_3.Quest_306(); break;
                case QuestID.region_3_quest_307: script = new Region_3.Quest_307(); break;
                case QuestID.region_3_quest_308: script = new Region_3.Quest_308(); break;
                case QuestID.region_3_quest_309: script = new Region_3.Quest_309(); break;
                case QuestID.region_3_quest_310: script = new Region_3.Quest_310(); break;
                case QuestID.region_3_quest_311: script = new Region_3.Quest_311(); break;
                case QuestID.region_3_quest_312: script = new Region_3.Quest_312(); break;
                case QuestID.region_3_quest_313: script = new Region_3.Quest_313(); break;
                case QuestID.region_3_quest_314: script = new Region_3.Quest_314(); break;
                case QuestID.region_3_quest_315: script = new Region_3.Quest_315(); break;
                case QuestID.region_3_quest_316: script = new Region_3.Quest_316(); break;
                case QuestID.region_3_quest_317: script = new Region_3.Quest_317(); break;
                case QuestID.region_3_quest_318: script = new Region_3.Quest_318(); break;
                case QuestID.region_3_quest_319: script = new Region_3.Quest_319(); break;
                case QuestID.region_3_quest_320: script = new Region_3.Quest_320(); break;
                case QuestID.region_3_quest_321: script = new Region_3.Quest_321(); break;
                case QuestID.region_3_quest_322: script = new Region_3.Quest_322(); break;
                //region 4
                case QuestID.region_4_Scenario: script = new Region_4.Region_4_Scenario(); break;
                case QuestID.region_4_quest_401: script = new Region_4.Quest_401(); break;
                case QuestID.region_4_quest_402: script = new Region_4.Quest_402(); break;
                case QuestID.region_4_quest_403: script = new Region_4.Quest_403(); break;
                case QuestID.region_4_quest_404: script = new Region_4.Quest_404(); break;
                case QuestID.region_4_quest_405: script = new Region_4.Quest_405(); break;
                case QuestID.region_4_quest_406: script = new Region_4.Quest_406(); break;
                case QuestID.region_4_quest_407: script = new Region_4.Quest_407(); break;
                case QuestID.region_4_quest_408: script = new Region_4.Quest_408(); break;
                case QuestID.region_4_quest_409: script = new Region_4.Quest_409(); break;
                case QuestID.region_4_quest_410: script = new Region_4.Quest_410(); break;
                case QuestID.region_4_quest_411: script = new Region_4.Quest_411(); break;
                case QuestID.region_4_quest_412: script = new Region_4.Quest_412(); break;
                case QuestID.region_4_quest_413: script = new Region_4.Quest_413(); break;
                case QuestID.region_4_quest_414: script = new Region_4.Quest_414(); break;
                case QuestID.region_4_quest_415: script = new Region_4.Quest_415(); break;
                case QuestID.region_4_quest_416: script = new Region_4.Quest_416(); break;
                case QuestID.region_4_quest_417: script = new Region_4.Quest_417(); break;
                case QuestID.region_4_quest_418: script = new Region_4.Quest_418(); break;
                case QuestID.region_4_quest_419: script = new Region_4.Quest_419(); break;
                case QuestID.region_4_quest_420: script = new Region_4.Quest_420(); break;
                case QuestID.region_4_quest_421: script = new Region_4.Quest_421(); break;
                case QuestID.region_4_quest_422: script = new Region_4.Quest_422(); break;
                case QuestID.region_4_quest_423: script = new Region_4.Quest_423(); break;
                case QuestID.region_4_quest_424: script = new Region_4.Quest_424(); break;
                case QuestID.region_4_quest_425: script = new Region_4.Quest_425(); break;
                case QuestID.region_4_quest_426: script = new Region_4.Quest_426(); break;
                case QuestID.region_4_quest_427: script = new Region_4.Quest_427(); break;
                case QuestID.region_4_quest_428: script = new Region_4.Quest_428(); break;
                case QuestID.region_4_quest_429: script = new Region_4.Quest_429(); break;
                case QuestID.region_4_quest_431: script = new Region_4.Quest_431(); break;
                case QuestID.region_4_quest_432: script = new Region_4.Quest_432(); break;
                case QuestID.region_4_quest_433: script = new Region_4.Quest_433(); break;
                case QuestID.region_4_quest_434: script = new Region_4.Quest_434(); break;
                case QuestID.region_4_quest_435: script = new Region_4.Quest_435(); break;
                case QuestID.region_4_quest_436: script = new Region_4.Quest_436(); break;
                case QuestID.region_4_quest_437: script = new Region_4.Quest_437(); break;
                case QuestID.region_4_quest_438: script = new Region_4.Quest_438(); break;
                case QuestID.region_4_quest_439: script = new Region_4.Quest_439(); break;
                case QuestID.region_4_quest_440: script = new Region_4.Quest_440(); break;

                default:
                    throw new Exception("Script " + id + " can not be created");
            }
            return script;
        }

        public static bool CheckCreateAllowed(QuestID id)
        {
            // Same checks as AddQuest(QuestID) without the metric logging: false if the id is
            // marked completed or a quest with that id is active.
            if (GetComplited(id))
                return false;
            if (GetExisting(id) != null)
                return false;
            return true;
        }

        /// <summary>
        /// Create scripts by his SCRIPT_ID
        /// </summary>
        /// <param name="id"></param>
        public static void AddQuest(QuestID id)
        {
            // Completed ids and ids already active are logged as issues and ignored, so this path
            // keeps at most one active quest per id.
            if (GetComplited(id))
            {
                Metrics.LogEvent("issue", new MetricEventParam("quest", new MetricEventParam("createComplited", (int)id)));
                return;
            }
            if (GetExisting(id) != null)
            {
                Metrics.LogEvent("issue", new MetricEventParam("quest", new MetricEventParam("createExisted", (int)id)));
                return;
            }
            AddQuest(Quest.Create(id));
        }

        private static void AddQuestNoInit(Quest script)
        {
            // Used by Load only: no Init, AfterCreate, save or Manager notification; InitQuests
            // covers the binding later.
            activeQuests.Add(script);
        }

        /// <summary>
        /// Add script (all addition init and event bind included)
        /// </summary>
        /// <param name="script"></param>
        public static void AddQuest(Quest script)
        {
            // The quest is already listed while Init and AfterCreate run.
            activeQuests.Add(script);

            try
            {
                // Init binds events before AfterCreate runs. A throw in either is reported, and
                // the quest stays listed with its setup incomplete.
                script.Init();
                script.AfterCreate();

            }
            catch (Exception ex)
            {
                Metrics.LogEvent("issue", new MetricEventParam("quest", new MetricEventParam("init", new MetricEventParam(((int)script.id).ToString(), ex.Message))));
                Metrics.LogError("Quest " + (int)script.id + " Init error " + ex.Message, ex.StackTrace);
                DevTools.Report("Quest " + (int)script.id + " Init error: " + ex.Message, ex.StackTrace);
            }

            // The save and the Manager notification happen even when init failed.
            GameProgress.ForseSave();

            Manager.Script_Added(script);
        }



        /// <summary>
        /// Return all active scripts by type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static List<T> FiltredList<T>() where T : Quest
        {
            var result = new List<T>(20);
            foreach (var quest in activeQuests)
            {
                // The as cast also matches subclasses of T.
                var filtred = quest as T;
                if (filtred != null)
                    result.Add(filtred);
            }
            return result;
        }

        /// <summary>
        /// Return all active scripts by function filter
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static List<Quest> FiltredList(Func<Quest, bool> filter)
        {
            var result = new List<Quest>(20);
            // filter is called once per active quest, in list order.
            foreach (var quest in activeQuests)
                if (filter(quest))
                    result.Add(quest);
            return result;
        }

        public static Quest GetExisting(QuestID id)
        {
            // Linear scan that returns the first quest with this id, or null.
            for (int i = 0; i < activeQuests.Count; i++)
            {
                var script = activeQuests[i];
                if (script.id == id)
                    return script;
            }
            return null;
        }

        public static T GetExisting<T>() where T : Quest
        {
            for (int i = 0; i < activeQuests.Count; i++)
            {
                var script = activeQuests[i];
                // Returns the first active quest that is a T or a subclass of it, or null.
                if (script is T)
                    return script as T;
            }
            return null;
        }

        /// <summary>
        /// MARK script as completed
        /// </summary>
        /// <param name="id"></param>
        public static void SetComplited(QuestID id)
        {
            int num = (int)id;
            // Id 305 gives chunk 3 and offset 5, so bit 1 << 5 of complitedMask[3] is set. The
            // five elements cover ids 0 to 499; larger ids index past the array and throw.
            int chunk = num / 100; //точность 100 элементов 1 ячейка массива = 100 скриптов
            int chunkOffset = num % 100;
            var mask = complitedMask[chunk];
            mask |= (ulong)1 << chunkOffset;
            complitedMask[chunk] = mask;
        }

        public static bool GetComplited(QuestID id)
        {
            int num = (int)id;
            // Same mapping as SetComplited: id 305 tests bit 5 of complitedMask[3].
            int chunk = num / 100; //точность 100 элементов 1 ячейка массива = 100 скриптов
            int chunkOffset = num % 100;
            var mask = complitedMask[chunk];

            return (mask & ((ulong)1 << chunkOffset)) != 0;
        }

        private static void RemoveScript(Quest script)
        {
            // Remove, the Manager notification and the save run even if the quest was not in the
            // list; each removal is saved at once.
            activeQuests.Remove(script);
            script.Remove();

            Manager.Script_Removed(script);
            GameProgress.ForseSave();
        }
        #endregion
    }
}
