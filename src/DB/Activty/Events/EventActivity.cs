using System;
using System.Collections.Generic;
using System.Text;
using LanteTra.Common;

namespace DB.Activty.Events
{
	/// <summary>
	/// A region's timed event. While active it can be raced until expireTime (Application.localTime
	/// seconds); once complited it waits on cooldown until that same time, and then the region
	/// draws a new event (Region.UpdateCycle).
	/// </summary>
	public class EventActivity : Activity
	{
		public readonly EventActivityType eventType;
		public Region region;
		/// <summary>
		/// End of the event (or of its cooldown once complited), in Application.localTime seconds.
		/// </summary>
		public int expireTime;
		/// <summary>
		/// Index of the region definition's event variant it was made from; -1 when a script made it.
		/// </summary>
		public int variant = -1;

		public event Action<EventActivity> onEventComplited;
		public event Action<EventActivity> onRaceRorolled;

		public EventActivity(EventActivityType eventType)
		{
			this.eventType = eventType;
		}

		/// <summary>
		/// Seconds left until expireTime; 0 or less once it has passed.
		/// </summary>
		public int timeToExpire
		{
			get { return expireTime - LanteTra.Application.localTime; }
		}

		/// <summary>
		/// Complited and waiting for the next event.
		/// </summary>
		public bool onCooldown
		{
			get { return complited; }
		}

		/// <summary>
		/// Prepares a newly drawn event's first race.
		/// </summary>
		public virtual void InitNewEvent()
		{
			randomSeed = UnityEngine.Random.Range(0, int.MaxValue);
		}

		/// <summary>
		/// Ends the event: it goes on cooldown until expireTime. A second call does nothing.
		/// </summary>
		public void EventComplited()
		{
			if (complited)
				return;
			complited = true;
			if (onEventComplited != null)
				onEventComplited(this);
			DB.Events.Manager.Region_EventComplited(region, this);
		}

		/// <summary>
		/// Tells the windows that the event's race was replaced by a new one.
		/// </summary>
		protected void RaceRerolled()
		{
			if (onRaceRorolled != null)
				onRaceRorolled(this);
		}

		public override void RaceEnded(bool win)
		{
			base.RaceEnded(win);
		}

		public override void ToJSON(StringBuilder stream)
		{
			base.ToJSON(stream);
			stream.Append(",\"eType\":").Append((int)eventType);
			stream.Append(",\"variant\":").Append(variant);
			stream.Append(",\"expire\":").Append(expireTime);
			stream.Append(",\"done\":").Append(complited ? 1 : 0);
		}

		public override void ParceJSON(Dictionary<string, object> root)
		{
			base.ParceJSON(root);
			variant = root.GetInt("variant", variant);
			expireTime = root.GetInt("expire", 0);
			complited = root.GetInt("done", 0) != 0;
		}
	}
}
