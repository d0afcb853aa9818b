using LanteTra.Common;
using DB.Units;
using UnityEngine;
// using DB.UI.NetRace; (no such namespace in this version)
using DB.Cars;
using DB.Activty.Events;
using DB.Race;
// using DB.Garage; (no such namespace in this version)
// using DB.Network; (no such namespace in this version)

namespace DB.Activty
{
	/// <summary>
	/// An online race activity holding the local driver, the client index and both cars'
	/// definitions.
	/// </summary>
	public class Activity_Online : Activity
	{
		public Activity_Online()
		{
		}

		public DriverDescription player;
		public int clientIndex;
		public CarDefenition carDefinition_1;
		public CarDefenition carDefinition_2;

		public void ParceDefinition()
		{
		}
	}
}
