/*
 * Abstract base for race bots: it holds the race and the driven member, and subclasses override
 * Update to steer the member.
 */
using UnityEngine;
using DB.Physic.Car;

namespace DB.Race.Bots 
{
	public abstract class Bot
	{
		protected Race race;

		protected RaceMember raceMember;

		public Bot(RaceMember member, Race race)
		{
			this.race = race;
			this.raceMember = member;
		}

		public virtual void Update()
		{
		}

		protected enum Phase
		{
			idle,
			freeDrive,
		}

		protected Phase phase;
	}
}
