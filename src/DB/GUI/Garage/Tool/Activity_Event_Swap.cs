using DB.Activty.Events;

namespace DB.GUI.Garage.Tool
{
	/// <summary>
	/// A scripted swap event (the player races the opponent's car and the opponent the player's),
	/// set up by a quest with fixed cars, money and experience: a swap activity whose cars and
	/// rewards the quest fills in.
	/// </summary>
	public class Activity_Event_Swap : SwapActivity
	{
		public Activity_Event_Swap()
		{
			// A scripted event is drawn at once: its first race is prepared like a rolled event's.
			InitNewEvent();
		}
	}
}
