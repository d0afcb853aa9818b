/*
 * Asks the player to rate the game and records when they were asked and what they chose. Rate
 * opens this app's store page and stores the rated state, No stores the declined state, and the
 * later button or Escape only close without touching the state. Construction locks the popup atlas
 * and pushes an escape action, and Remove reverses both.
 */
namespace DB.GUI.Popup
{
	using LanteTra;
	using LanteTra.UI;
	using LanteTra.UI.Animations;
	using DB.Progress.MetaData;
	using UnityEngine;
	using Application = UnityEngine.Application;

	public class RateUsWindow : NotificatorBase
	{
		Atlas atlas;

		public RateUsWindow() : base(Localization.GetString("popup.rateWindow.title"))
		{
			// Stamps the in-game time of this request when the window is built, whatever the
			// player then picks.
			Progress.MetaData.GameMetaData.rateGame.lastRateRequest = Progress.Statistics.ingameTime;

			this.windowBack.width = new ScreenHeight(0.855f);
			this.windowBack.height = new ScreenHeight(0.463f);

			this.atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

			// The negative left offset places the picture slightly past the window's left edge.
			Element gg = new TexturedRect()
				.SetSprite(this.atlas["rate.girl"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("bottom:0.003sh;left:-0.012sh;")
				.SetOuter(this)
				.AppendTo(this._container);

			Element stars = new TexturedRect()
				.SetSprite(this.atlas["rate.stars"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("top:0.05sh;left:0.3sh;")
				.AppendTo(this._container);

			new NotificationButtonGreen(
				Localization.GetString("popup.rateWindow.button.rate"),
				Rate)
				.Style("top:0.26sh;left:0.34sh;width:0.408sh;")
				.AppendTo(this._container);

			new NotificationButtonBlue(
				Localization.GetString("popup.rateWindow.button.no"),
				No)
				.Style("left:0.340sh;top:0.355sh;width:0.21sh;")
				.AppendTo(this._container);

			new NotificationButtonBlue(
				Localization.GetString("popup.rateWindow.button.latter"),
				Close)
				.Style("left:0.539sh;top:0.355sh;width:0.21sh;")
				.AppendTo(this._container);

			Environment.current.PushEscapeAction(() =>
			{
				this.Close();
				return false;
			});
		}

		void No()
		{
			GameMetaData.rateGame.state = RateState.no;
			this.Close();
		}

		void Rate()
		{
			Application.OpenURL("market://details?id=" + Application.identifier);
			// The state is written after the store link is requested and before Close.
			GameMetaData.rateGame.state = RateState.rated;
			this.Close();
		}

		public override void Remove()
		{
			Environment.current.PopEscapeAction();
			Atlas.UnlockTemporary("popup");
			base.Remove();
		}
	}
}
