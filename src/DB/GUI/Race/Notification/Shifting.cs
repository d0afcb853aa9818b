/*
 * Gear-shift notification in which the tier picks the title. The multiplier decides both the type
 * and whether the bonus reports a percent gain or a percent loss.
 */
using LanteTra;

namespace DB.GUI.Race.Notification
{
	public class Shifting : _BaseNotification
	{
		public enum Tier
		{
			early,
			late,
			good,
			best
		}

		private float multiplycator;
		private Tier tier;

		public Shifting(Tier tier, float multiplycator)
		{
			this.tier = tier;
			this.multiplycator = multiplycator;
		}
		
		protected override NotificationType notificationType
		{
			get
			{
				return multiplycator > 1.0f ? NotificationType.positive : NotificationType.negative;
			}
		}

		protected override string title
		{
			get
			{
				switch (tier)
				{
					case Tier.best:
						return Localization.GetString("race.notification.shifting.title.best");

					case Tier.good:
						return Localization.GetString("race.notification.shifting.title.good");

					case Tier.late:
						return Localization.GetString("race.notification.shifting.title.late");
				}

				// early, and any tier not matched above, falls through to this key.
				return Localization.GetString("race.notification.shifting.title.eraly");
			}
		}

		protected override string bonus
		{
			get
			{
				if (multiplycator > 1.0f)
				{
					int value = (int)((multiplycator - 1.0f) * 100f + 0.5f);
					return Localization.GetFormatetString("race.notification.shif_p.title.bonus", value);
				}
				else
				{
					// A multiplier of 0.9 shows a 10 percent loss; exactly 1.0 also lands here and
					// shows 0.
					int value = (int)((1.0f - multiplycator) * 100f + 0.5f);
					return Localization.GetFormatetString("race.notification.shif_n.title.bonus", value);
				}
			}
		}
	}
}
