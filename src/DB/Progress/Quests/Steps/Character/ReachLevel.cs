/*
 * Tracks the player's level toward targetLevel and reports progress as a fraction of the way from
 * the level at creation to the target. AfterCreate records the start level, and PlayerState level
 * changes update the progress. ToJSON and ParceJSON persist start and current level under "sl" and
 * "pl". Reaching or passing the target completes the step.
 */
using System.Text;
using System.Collections.Generic;
using LanteTra;
using LanteTra.Common;

namespace DB.Progress.Quests.Steps.Character
{
    public class ReachLevel : QuestStep
    {
        /// <summary>
        /// This is the baseline for progress. When it is already at or past the target, it is set
        /// back to targetLevel - 1, so the progress denominator stays at least 1.
        /// </summary>
        public int startLevel { get; private set; }
        public int processLevel { get; private set; }
        public readonly int targetLevel;

        /// <summary>
        /// This step type always passes -1 to the base as its skip price.
        /// </summary>
        public ReachLevel(Quest quest, int targetLevel) : base(quest, -1)
        {
            this.targetLevel = targetLevel;
            className = "ReachLevel";
            name = Localization.GetFormatetString("quest.step.name.reachLevel", this.targetLevel);
        }
        public override string prorgessString
        {
            get
            {
                return GetProgressString_Current(processLevel);
            }
        }
        public override void BindEvents()
        {
            base.BindEvents();
            PlayerState.onStateChange += PlayerStateChanged;
        }
        public override void UnbindEvents()
        {
            base.UnbindEvents();
            PlayerState.onStateChange -= PlayerStateChanged;
        }
        void PlayerStateChanged(PlayerState.State state, int delta)
        {
            if (state == PlayerState.State.level)
            {
                processLevel = PlayerState.level;
                if (processLevel >= targetLevel)
                {
                    processLevel = targetLevel;
                    Complited(false);
                }
                else
                {
                    // For example, with start 3 and target 8, a new level of 5 gives (5-3)/(8-3) =
                    // 0.4.
                    progress = (float)(processLevel - startLevel) / (float)(targetLevel - startLevel);
                }
            }

        }
        public override void AfterCreate()
        {
            base.AfterCreate();
            startLevel = PlayerState.level;
            processLevel = startLevel;
            // For example, at level 10 with target 8, startLevel becomes 7, processLevel is
            // clamped to 8, and Complited(true) runs at once.
            if (startLevel >= targetLevel)
            {
                startLevel = targetLevel - 1;
            }
            if (processLevel >= targetLevel)
            {
                processLevel = targetLevel;
                Complited(true);
            }
        }
        public override void ToJSON(StringBuilder stream)
        {
            base.ToJSON(stream);
            stream.Append("\"sl\":").Append(startLevel);
            stream.Append(",\"pl\":").Append(processLevel);
        }
        public override void ParceJSON(Dictionary<string, object> json)
        {
            base.ParceJSON(json);
            // Missing keys default to level 1.
            startLevel = json.GetInt("sl", 1);
            processLevel = json.GetInt("pl", 1);
            // Saved data at or past the target completes the step with true. Otherwise startLevel
            // is clamped and progress is recomputed from the saved levels.
            if (processLevel >= targetLevel)
            {
                Complited(true);
            }
            else
            {
                if (startLevel >= targetLevel)
                {
                    startLevel = targetLevel - 1;
                }
                progress = (float)(processLevel - startLevel) / (float)(targetLevel - startLevel);
            }
        }

    }
}
