/*
 * Base class for quest scripts, plus a static list of active quests that Load rebuilds from JSON
 * and Save writes back. Load creates each entry through Create and applies ParceJSON, then
 * AddScript runs Init. A CareerBegin is added when the career flag is unset and none was loaded.
 * Cansel and Complite set the state and go through RemoveScript, which drops the quest, runs its
 * Remove hook, raises the removal event and forces a save. Saving on add is held back until the
 * first Load finishes.
 */
using LanteTra;
using LanteTra.Common;
using LanteTra.UI;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace DB.Progress
{
    public abstract class Quest
    {
        public readonly QuestID id;
        QuestState _state;

        static List<Quest> activeScripts;
        /// <summary>
        /// This stays false during the first Load, so adding loaded quests triggers no saves.
        /// Nothing here clears it afterwards.
        /// </summary>
        static bool allScriptLoaded;


        #region properties =====================================================================================

        public QuestState state { get { return _state; } }

        #endregion
        #region constructors =====================================================================================

        public Quest(QuestID id)
        {
            this.id = id;
        }

        #endregion

        #region interface =====================================================================================

        public virtual void ParceJSON(Dictionary<string, object> json)
        {

        }

        public virtual void Init()
        {

        }

        public virtual void Cansel()
        {
            // The state is set before RemoveScript, so handlers of the removal event see canceled.
            // Complite works the same way with complited.
            _state = QuestState.canceled;
            RemoveScript(this);
        }

        public virtual void Complite()
        {
            _state = QuestState.complited;
            RemoveScript(this);
        }

        protected virtual void Remove()
        {

        }
        #endregion

        #region serialization =====================================================================================

        protected virtual void ToJSON(StringBuilder stream)
        {
            // The base writes only the id. Subclasses append their fields after it with a leading
            // comma and read them back in ParceJSON.
            stream.Append("\"id\":").Append((int)id);
        }


        public static void Load(Dictionary<string, object> root)
        {
            // Replacing the list discards quests from any earlier load. Save, AddScript and
            // GetExisting all need Load to have run first.
            activeScripts = new List<Quest>(10);

            List<object> arrray = root.GetArray("list");

            for (int i = 0; i < arrray.Count; i++)
            {
                Dictionary<string, object> item = arrray.GetJSON(i);

                QuestID qid = (QuestID)item.GetInt("id", 0);
                Quest s = Create(qid);
                // ParceJSON runs before AddScript, so Init sees the restored data.
                s.ParceJSON(item);

                AddScript(s);
            }

            // стартуем карьеру
            if (GameProgress.GetFlag(ProgressFlag.careerStarted) == false && GetExisting<DB.Progress.Quests.CareerBegin>() == null)
            {
                AddScript(new DB.Progress.Quests.CareerBegin());
            }

            allScriptLoaded = true;
        }

        public static void Save(StringBuilder stream)
        {
            stream.Append('{');
            stream.Append("\"list\":[");
            // A comma goes before every entry except the first, in list order.
            for (int i = 0; i < activeScripts.Count; i++)
            {
                Quest script = activeScripts[i];
                if (i != 0)
                    stream.Append(',');

                stream.Append('{');
                script.ToJSON(stream);
                stream.Append('}');
            }
            stream.Append(']');
            stream.Append('}');
        }

        #endregion

        public static Quest Create(QuestID id)
        {
            Quest q = null;

            switch (id)
            {
                //CAREER
                case QuestID.career_Begin: { q = new DB.Progress.Quests.CareerBegin(); break; }
                //TRAINING
                case QuestID.training_LevelUp: { q = new DB.Progress.Quests.Training_LevelUp(); break; }
                case QuestID.training_FirstRace: { q = new DB.Progress.Quests.Training_FirstRace(); break; }
                case QuestID.training_SelectFirstCar: { q = new DB.Progress.Quests.Training_SelectFirstCar(); break; }
                case QuestID.training_farmResources: { q = new DB.Progress.Quests.Farm_Resources(); break; }
                case QuestID.training_Ladder: { q = new DB.Progress.Quests.Training_Ladder(); break; }
                case QuestID.raining_Tuning: { q = new DB.Progress.Quests.Training_Tuning(); break; }
                case QuestID.raining_FirstBoss: { q = new DB.Progress.Quests.Training_FirstBoss(); break; }
                case QuestID.raining_Painting: { q = new DB.Progress.Quests.Training_Painting(); break; }
                case QuestID.raining_Crafting: { q = new DB.Progress.Quests.Training_Crafting(); break; }
                // Any id without a case throws, so one unknown entry aborts the whole Load.
                default: { throw new System.Exception("Script " + id + " can not be created"); }
            }

            return q;
        }


        public static void AddScript(Quest script)
        {
            activeScripts.Add(script);
            script.Init();

            // After loading, every added quest is saved at once.
            if (allScriptLoaded == true)
                GameProgress.ForseSave();
        }

        public static Quest GetExisting(QuestID id)
        {
            for (int i = 0; i < activeScripts.Count; i++)
            {
                Quest s = activeScripts[i];
                if (s.id == id)
                    return s;
            }
            return null;
        }

        /// <summary>
        /// Returns the first quest, in list order, whose type is T or derives from it, or null if
        /// there is none.
        /// </summary>
        public static T GetExisting<T>() where T : Quest
        {
            for (int i = 0; i < activeScripts.Count; i++)
            {
                Quest s = activeScripts[i];
                if (s is T)
                    return s as T;
            }
            return null;
        }

        static void RemoveScript(Quest script)
        {
            // Remove on a quest that is not in the list returns false without throwing. The hook,
            // the event and the save still run.
            activeScripts.Remove(script);
            script.Remove();

            DB.Events.Manager.Script_Removed(script);

            GameProgress.ForseSave();
        }
    }
}
