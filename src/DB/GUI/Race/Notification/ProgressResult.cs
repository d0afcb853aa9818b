/*
 * Notification for the heating result: progress picks one of five titles in quarter steps, and the
 * bonus shows progress as a rounded percent.
 */
using LanteTra;


namespace DB.GUI.Race.Notification
{
	public class ProgressResult : _BaseNotification
	{
		private float progress;

		public ProgressResult(float progress)
		{
			this.progress = progress;
		}
		
		protected override NotificationType notificationType
		{
			get
			{
				// At exactly 0.25 the type is negative while the title is already tier_1.
				return progress > 0.25f ? NotificationType.positive : NotificationType.negative;
			}
		}

		protected override string title
		{
			get
			{
				if (progress < 0.25f)
				{
					return Localization.GetString("race.notification.heating.title.tier_0");
				}

				if (progress < 0.50f)
				{
					return Localization.GetString("race.notification.heating.title.tier_1");
				}

				if (progress < 0.75f)
				{
					return Localization.GetString("race.notification.heating.title.tier_2");
				}

				if (progress < 1.0f)
				{
					return Localization.GetString("race.notification.heating.title.tier_3");
				}

				return Localization.GetString("race.notification.heating.title.tier_4");
			}
		}
		protected override string bonus
		{
			get
			{
				// Rounds to the nearest percent, so 0.634 shows 63.
				return Localization.GetFormatetString("race.notification.heating.title.bonus", (int)(progress * 100f + 0.5f));
			}
		}
	}
}
