/*
 * Passes a DB.Race.Drag.Drag_Quest race to the base constructor and also stores it in quest_race.
 */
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
            this.quest_race = race;

        }
    }
}
