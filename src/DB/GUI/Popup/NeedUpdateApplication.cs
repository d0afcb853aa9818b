/*
 * Asks the player to update the app, with a close button and an update button that opens the store
 * page for this app's own identifier. Title and text go to the base constructor rather than into a
 * Label built here. Remove calls base.Remove first and then pops the escape action pushed in the
 * constructor.
 */
namespace DB.GUI.Popup
{
	using LanteTra;
	using LanteTra.UI;
	using LanteTra.UI.Animations;
	using UnityEngine;
	using Application = UnityEngine.Application;

	public class NeedUpdateApplication : NotificatorBase
	{
		Atlas atlas;
		Label windowText;

		public NeedUpdateApplication() : base(Localization.GetString("application.needUpdate.title"), Localization.GetString("application.needUpdate.text"), false)
		{
			this.zIndex = 350;

			this.windowBack.width = new ScreenHeight(0.7f);
			this.windowBack.height = new ScreenHeight(0.4052f);

			this.atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

			new TexturedRect()
				.SetSprite(this.atlas["gold.back"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("width:100%;height:100%;pixel-correction:0.08,0.003,0.003,0.003#sh;")
				.AppendTo(this._container);

			new NotificationButtonBlue(
				Localization.GetString("dialog.button.close"),
				Close)
				.Style("bottom:0.02sh;center:-0.16sh;width:0.25sh;z-index:10;")
				.AppendTo(this._container);

			new NotificationButtonGreen(
				Localization.GetString("application.needUpdate.update"),
				UpdateAplication)
				.Style("bottom:0.02sh;center:0.16sh;width:0.25sh;z-index:10;")
				.AppendTo(this._container);

			Environment.current.PushEscapeAction(() =>
			{
				this.Close();
				return false;
			});
		}

		void UpdateAplication()
		{
			// Application.identifier is the running build's identifier, so the link follows
			// whatever package this build is.
			Application.OpenURL("market://details?id=" + Application.identifier);
			// Closing after the link request means returning to the app no longer shows this
			// prompt.
			Close();
		}

		public override void Remove()
		{
			base.Remove();
			Environment.current.PopEscapeAction();

		}
	}
}
