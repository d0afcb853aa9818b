/*
 * Shows a modal popup at z-index 600 saying authorization failed, with one button that shuts the
 * whole application. The constructor locks the shared popup atlas and pushes an escape action, and
 * Remove pops that action and unlocks the atlas, so each popup built must be removed once to keep
 * both paired.
 */
namespace DB.GUI.Popup
{
	using LanteTra;
	using LanteTra.UI;
	using LanteTra.UI.Animations;
	using Font = LanteTra.UI.Font;

	public class GPS_Auth_Invalid : NotificatorBase
	{
		Atlas atlas;
		Label windowText;
		NotificationButtonGreen showButton;

		public GPS_Auth_Invalid() : base(Localization.GetString("popup.GPS_AuthInvalid.title"))
		{
			this.zIndex = 600;

			this.windowBack.width = new ScreenHeight(0.765f);
			this.windowBack.height = new ScreenHeight(0.463f);

			this.atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

			this.windowText = new Label(new ScreenHeight(0.043f), Font.TextAlign.center, Font.TextVAlign.middle, null)
				.SetText(Localization.GetString("popup.GPS_AuthInvalid.text"))
				.Style("top:0.1sh;width:90%;height:0.1842sh;center:0px;")
				.AppendTo(this._container) as Label;


			this.showButton = new NotificationButtonGreen(
				Localization.GetString("popup.GPS_AuthInvalid.restart"),
				ButtonTap)
				.Style("top:0.34sh;center:0.0px;width:0.450sh;")
				.AppendTo(this._container) as NotificationButtonGreen;

			// Escape only closes this popup and does not run ButtonTap, so the application keeps
			// running.
			Environment.current.PushEscapeAction(() =>
			{
				this.Close();
				return false;
			});
		}

		void ButtonTap()
		{
			Application.Close();
		}

		public override void Remove()
		{
			Environment.current.PopEscapeAction();
			Atlas.UnlockTemporary("popup");
			base.Remove();
		}
	}
}
