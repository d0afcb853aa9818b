/*
 * Notification for an expert start, covering reaction or rollout. The bad tier makes it negative
 * and picks the bad title, while good and best are positive. The bonus line reports the delay,
 * with rollout or reaction text and a positive or negative variant chosen by tier.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Race.Notification
{
	public class ExpertStarting : _BaseNotification
	{
		public enum Tier
		{
			good = 0,
			best = 1,
			bad = 2
		}
		
		private float delay;
		private Tier tier;
		private bool isRollout;

		public ExpertStarting(Tier tier, bool isRollout, float delay)
		{
			Debug.Log("Starting tier : " + tier + "  " + delay);
			this.isRollout = isRollout;
			this.tier = tier;
			this.delay = delay;
		}
		
		protected override NotificationType notificationType
		{
			get
			{
				return tier == Tier.bad ? NotificationType.negative : NotificationType.positive;
			}
		}

		protected override string title
		{
			get
			{
				switch (tier)
				{
					case Tier.best:
						return Localization.GetString("race.notification.reaction.title.best");

					case Tier.good:
						return Localization.GetString("race.notification.reaction.title.good");

					// Among the declared values, only bad reaches here.
					default:
						return Localization.GetString("race.notification.reaction.title.bad");
				}
			}
		}

		protected override string bonus
		{
			get
			{
				// Rollout delays are shown with three decimals and reaction delays with two, so
				// 0.1234 reads 0.123 or 0.12.
				if (isRollout)
				{
					switch (tier)
					{
						case Tier.best:
						case Tier.good:
							return Localization.GetFormatetString("race.notification.rollout.text_p", delay.ToString("0.000"));
						
						default:
							return Localization.GetFormatetString("race.notification.rollout.text_n", delay.ToString("0.000"));
					}
				}
				
				
				switch (tier)
				{
					case Tier.best:
					case Tier.good:
						return Localization.GetFormatetString("race.notification.reaction.text_p", delay.ToString("0.00"));

					default:
						return Localization.GetFormatetString("race.notification.reaction.text_n", delay.ToString("0.00"));
				}
			}
		}
	}
}
