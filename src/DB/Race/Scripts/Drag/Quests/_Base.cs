/*
 * Base for quest drag scripts; stores the quest race it is constructed with for subclasses.
 */
using DB.Race.Drag;
using UnityEngine;
using DB.Race.Scripts.Drag;
using DB.Physic.Car;


namespace DB.Race.Scripts.Drag.Quests
{
	public class _Base : Drag_Base
	{
		protected DB.Race.Drag.Drag_Base quest_race;

		public _Base( DB.Race.Drag.Drag_Quest race ) : base( race )
		{
			this.quest_race = race;
		}
	}
}
