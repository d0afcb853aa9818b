/*
 * Drag race script for events that keeps the event race and its activity for subclasses.
 */
using DB.Activty.Events;
using DB.Race.Drag;

namespace DB.Race.Scripts.Drag.Events
{
	public class Drag_Event : Drag_Base
	{
		protected readonly EventActivity eventActivity;
		protected DB.Race.Drag.Drag_Event event_race;
		
		public Drag_Event (DB.Race.Drag.Drag_Event race, EventActivity eventActivity) : base (race)
		{
			this.event_race = race;
			this.eventActivity = eventActivity;
		}
	}
}
