using System.Collections.Generic;
using DB.Progress;
using LanteTra.Common;

namespace DB.Conditions
{
    /// <summary>
    /// A condition read from the game data ({"type":"always"}, {"type":"level","value":5}...)
    /// that decides whether a car part variant, reward or effect applies. Conditions about a car
    /// read varCurrentCar, which the caller sets before calling Check.
    /// </summary>
    public abstract class Condition
    {
        /// <summary>
        /// The car the next Check is about.
        /// </summary>
        public static Cars.Car varCurrentCar;

        public abstract bool Check();

        /// <summary>
        /// Builds the condition a JSON object describes. Types: always, newer (never), level
        /// (player level at least value), region (at least value regions opened), flag (progress
        /// flag set), quest (quest complete), not (condition), and / or (list). An unknown type is
        /// reported and taken as always.
        /// </summary>
        public static Condition ParceJSON(Dictionary<string, object> json)
        {
            if (json == null) return new Always();
            string type = json.GetString("type", "always");
            switch (type)
            {
                case "always": return new Always();
                case "newer":
                case "never": return new Newer();
                case "level": return new Level(json.GetInt("value", 0));
                case "region": return new RegionOpened(json.GetInt("value", 0));
                case "flag": return new Flag((ProgressFlag)json.GetInt("flag", 0));
                case "quest": return new QuestComplited((Progress.Quests.QuestID)json.GetInt("id", 0));
                case "not": return new Not(ParceJSON(json.GetJSON("condition", "{\"type\":\"always\"}")));
                case "and":
                case "or":
                    {
                        List<object> list = json.GetArray("list");
                        Condition[] items = new Condition[list == null ? 0 : list.Count];
                        for (int i = 0; i < items.Length; i++)
                            items[i] = ParceJSON(list.GetJSON(i, "{\"type\":\"always\"}"));
                        if (type == "and") return new And(items);
                        return new Or(items);
                    }
            }
            UnityEngine.Debug.LogWarning("Unknown condition type " + type + ", taken as always");
            return new Always();
        }
    }

    public class Always : Condition
    {
        public override bool Check() { return true; }
    }

    /// <summary>
    /// Never holds.
    /// </summary>
    public class Newer : Condition
    {
        public override bool Check() { return false; }
    }

    public class Level : Condition
    {
        public readonly int level;
        public Level(int level) { this.level = level; }
        public override bool Check() { return PlayerState.level >= level; }
    }

    public class RegionOpened : Condition
    {
        public readonly int count;
        public RegionOpened(int count) { this.count = count; }
        public override bool Check() { return Activty.Region.regionsOpened >= count; }
    }

    public class Flag : Condition
    {
        public readonly ProgressFlag flag;
        public Flag(ProgressFlag flag) { this.flag = flag; }
        public override bool Check() { return GameProgress.GetFlag(flag); }
    }

    public class QuestComplited : Condition
    {
        public readonly Progress.Quests.QuestID quest;
        public QuestComplited(Progress.Quests.QuestID quest) { this.quest = quest; }
        public override bool Check() { return Progress.Quests.Quest.GetComplited(quest); }
    }

    public class Not : Condition
    {
        public readonly Condition condition;
        public Not(Condition condition) { this.condition = condition; }
        public override bool Check() { return !condition.Check(); }
    }

    public class And : Condition
    {
        public readonly Condition[] items;
        public And(Condition[] items) { this.items = items; }
        public override bool Check()
        {
            foreach (var c in items)
                if (!c.Check()) return false;
            return true;
        }
    }

    public class Or : Condition
    {
        public readonly Condition[] items;
        public Or(Condition[] items) { this.items = items; }
        public override bool Check()
        {
            foreach (var c in items)
                if (c.Check()) return true;
            return items.Length == 0;
        }
    }
}
