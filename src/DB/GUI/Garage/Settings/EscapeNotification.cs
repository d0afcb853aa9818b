/*
 * A popup warning that the config is not saved. Stay only closes it; go away closes it and then
 * calls the callback given to the constructor.
 */
using DB;
using DB.Cars;

using LanteTra.Tools.Unity;
using LanteTra.UI;

using System;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Settings
{
	public class EscapeNotification: NotificatorBase
	{
		System.Action onEscape;
		public EscapeNotification(System.Action onEscape): base(LanteTra.Localization.GetString("popup.configNotSaved.title"))
		{
			this.onEscape = onEscape;

			windowBack.width = new ScreenHeight(0.85f);
			windowBack.height = new ScreenHeight(0.463f);

			new Label(new ScreenHeight(0.043f), Font.TextAlign.center, Font.TextVAlign.middle, null)
                .SetText(LanteTra.Localization.GetString("popup.configNotSaved.text"))
                .SetColorFilling()
				.Style("top:0.1sh;width:90%;height:0.1842sh;center:0px;")
				.AppendTo(_container);

			new NotificationButtonGreen(LanteTra.Localization.GetString("popup.configNotSaved.stay"), StayAction)
				.Style("bottom:0.015sh;left:0.015sh;width:0.400sh;")
				.AppendTo(_container);

			new NotificationButtonBlue(LanteTra.Localization.GetString("popup.configNotSaved.goAway"), EscapeAction)
				.Style("bottom:0.015sh;right:0.015sh;width:0.400sh;")
				.AppendTo(_container);
		}

		void StayAction()
		{
			Close();
		}

		/// <summary>
		/// onEscape is called without a null check, so the constructor must get a non-null
		/// callback.
		/// </summary>
		void EscapeAction()
		{
			Close();
			onEscape.Invoke();
		}
	}
}
