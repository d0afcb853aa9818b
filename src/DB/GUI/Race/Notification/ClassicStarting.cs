/*
 * Start-of-race notification whose title follows the good or best tier and whose bonus line shows
 * the multiplier as a percentage gain; its type is always positive.
 */
using LanteTra;


namespace DB.GUI.Race.Notification
{
	public class ClassicStarting : _BaseNotification
	{
		public enum Tier
		{
			good,
			best
		}

		private float multiplycator;
		private Tier tier;

		public ClassicStarting(Tier tier, float multiplycator)
		{
			this.tier = tier;
			this.multiplycator = multiplycator;
		}

		protected override NotificationType notificationType => NotificationType.positive;

		protected override string title
		{
			get
			{
				return tier == Tier.best ? Localization.GetString("race.notification.starting.title.best") : Localization.GetString("race.notification.starting.title.good");
			}
		}

		protected override string bonus
		{
			get
			{
				// Adding 0.5 before the int cast rounds the value, so a multiplier of 1.2 shows
				// 20.
				int value = (int)((multiplycator - 1.0f) * 100f + 0.5f);
				return Localization.GetFormatetString("race.notification.starting.title.bonus", value);
			}
		}
	}
}
