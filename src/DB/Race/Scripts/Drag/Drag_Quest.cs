using LanteTra;
using LanteTra.Utilities.TouchInput;
using UnityEngine;

namespace DB.Race.Scripts.Drag
{
    public class Drag_Quest : Drag_Base
    {
        protected DB.Race.Drag.Drag_Base quest_race;
        public Drag_Quest( DB.Race.Drag.Drag_Quest race ) : base(race)
        {
            // The constructor's parameter type makes this cast always succeed for non-null input.
            this.quest_race = race as DB.Race.Drag.Drag_Quest;

        }
    }
}
