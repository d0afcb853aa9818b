/*
 * Event drag script that also keeps its activity as a PhasedEvent for subclasses.
 */
using DB.Activty.Events;
using DB.Race.Drag;

namespace DB.Race.Scripts.Drag.Events
{
	using DB.Activty;

	public class Event_Phased : Drag_Event
	{
		protected readonly PhasedEvent phasedActivity;
		
		public Event_Phased (DB.Race.Drag.Drag_Event race, PhasedEvent phasedActivity) : base (race, phasedActivity)
		{
			this.phasedActivity = phasedActivity;
		}
	}
}
