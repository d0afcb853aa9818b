/*
 * Base for one condition of a quest: it holds a 0..1 progress value and a complited flag and
 * reports both to its owning Quest. Setting progress invokes onProgressChanged, which the quest
 * wires up in SetSteps. Complited sets progress to 1 and, unless silent, calls
 * Quest.StepComplited. Subclasses bind game events in BindEvents, save their own fields through
 * ToJSON and ParceJSON, and use the race filter helpers to decide whether a finished race counts.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using LanteTra;
using LanteTra.Common;

// using DB.Player.Car; (no such namespace in this version)
using DB.Activty;
using DB.Race;
using DB.Race.Drag;
using DB.Activty.Events;

namespace DB.Progress.Quests
{
    public abstract class QuestStep
    {
        public readonly Quest quest;

        protected readonly int skipPrice;//сколько стоит пропустить одну задачу
        private float _progress;

        public System.Action<QuestStep> onProgressChanged;

        protected QuestStep(Quest quest, int skipPrice)
        {
            this.quest = quest;
            // Placeholder until a subclass sets its own name.
            this.name = "???";
            this.skipPrice = skipPrice;
        }

        public bool complited { get; private set; }

        /// <summary>
        /// displayed name for this step
        /// </summary>
        public string name { get; protected set; }
        
        /// <summary>
        /// determ icon for this step
        /// </summary>
        public string className { get; protected set; }//иконка для сценария сценария

        /// <summary>
        /// Scales the price by the remaining progress and rounds half up: skipPrice 10 at progress
        /// 0.35 gives 10 * 0.65 + 0.5 = 7.0, so 7.
        /// </summary>
        public virtual int realSkipPrice { get { return (int)(skipPrice * (1 - _progress) + 0.5f); } }

        /// <summary>
        /// Skipping is offered only when the base price is positive.
        /// </summary>
        public bool skipAvailable { get { return skipPrice > 0; } }

        public void Complited(bool silent = false)
        {
            complited = true;
            // Raises onProgressChanged before the quest is told. A silent call only updates the
            // flag and progress, with no toast and no quest completion.
            progress = 1;
            if (!silent)
                quest.StepComplited(this);
        }

        public virtual void Skip()
        {
            // Completes non-silently, so skipping the last open step completes the whole quest.
            Complited();
        }

        /// <summary>
        /// progress value 0..1
        /// </summary>
        public float progress
        {
            get { return _progress; }
            protected set
            {
                // Each assignment notifies the listener, even when the value is unchanged.
                _progress = value;
                if (onProgressChanged != null)
                    onProgressChanged(this);
            }
        }

        public virtual string prorgessString { get { return "xxx / xxx"; } }

        #region HELPERS

        protected string GetProgressString_Current(int current)
        {
            return Localization.GetFormatetString("quest.step.progress.current", current.ToString(GUI.Helpers.numberFormat));
        }
        protected string GetProgressString_CurrentTime(float current)
        {
            // Three decimals, e.g. 12.3456 formats as 12.346.
            return Localization.GetFormatetString("quest.step.progress.current", current.ToString("0.000"));
        }

        protected string GetProgressString_Numbers(int current, int total)
        {
            return Localization.GetFormatetString("quest.step.progress.numbers", current, total);
        }
        #endregion
        public virtual void AfterCreate()
        {}

        public virtual void BindEvents()
        {}

        public virtual void UnbindEvents()
        {}


        #region PASSES

        public enum RaceLengthFilter
        {
            any = 0,
            quarter,
            half,
            mile,
        }

        
        /// <summary>
        /// Проверка на длину активности
        /// </summary>
        /// <param name="activity"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected static bool CheckRaceLength(Activity activity, RaceLengthFilter filter)
        {
            // Filter values without a case reach the final true.
            switch (filter)
            {
                case RaceLengthFilter.any: return true;
                case RaceLengthFilter.quarter: return activity.raceDefinition.length == RaceLength.quarter;
                case RaceLengthFilter.half: return activity.raceDefinition.length == RaceLength.half;
                case RaceLengthFilter.mile: return activity.raceDefinition.length == RaceLength.mile;
            }
            return true;
        }

        public enum RaceTypeFilter
        {
            any = 0,
            drag,
            drag_expert,
            drag_rollon,
            tournament
        }
        /// <summary>
        /// Проверка на тип проходимой гонки
        /// </summary>
        /// <param name="race"></param>
        /// <returns></returns>
        protected static bool CheckRaceType(Race.Race race, RaceTypeFilter filter)
        {
            // drag_expert and drag_rollon need a Drag_Base in the matching mode, and any other
            // race class gives false. Filter values without a case here reach the final true.
            switch (filter)
            {
                case RaceTypeFilter.any: return true;
                
                case RaceTypeFilter.drag_expert:
                    {
                        var _drag = race as Drag_Base;
                        return _drag != null && _drag.mode == DragRaceMode.expert;
                    }
                case RaceTypeFilter.drag_rollon:
                    {
                        var _drag = race as Drag_Base;
                        return _drag != null && _drag.mode == DragRaceMode.rollon;
                    }
                case RaceTypeFilter.tournament:
                    {
                        // Tournament is decided by the type of the race's activity, not the race
                        // class.
                        var turnir = race.activity as TournamentActivity;
                        Debug.Log("Проверка на турнир! " + (turnir != null));
                        return turnir != null;
                    }
            }
            return true;
        }

        #endregion

        #region SAVE.LOAD
        public virtual void ParceJSON(Dictionary<string, object> json)
        { }

        public virtual void ToJSON(StringBuilder stream)
        { }
        #endregion
    }
}
