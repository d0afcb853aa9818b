/*
 * Shows a popup that offers rewarded videos to refill fuel, two units per finished video. Each
 * time a video callback returns, the text and the button label change depending on whether the
 * tank is now full. Once it is full, the same button just closes the window.
 */
using System;
using DB.Advertisement;
using DB.Progress;
using DB.Progress.MetaData;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;

namespace DB.GUI.Popup
{
	public class FuelAdvertisementRestore : NotificatorBase
	{
		private Atlas atlas;
		private Label windowText;
		private NotificationButtonGreen showButton;

		/// <summary>
		/// Set once the tank has reached maxFuel after a video. From then on, ButtonTap closes the
		/// window instead of starting another video.
		/// </summary>
		private bool tankFull;

		public FuelAdvertisementRestore(): base(Localization.GetString("popup.fuelAdvWindow.title"), null, true)
		{
			// Records the current in-game time as the last rate request.
			GameMetaData.rateGame.lastRateRequest = Statistics.ingameTime;
			windowBack.width = 0.95f.screenHeight();
			windowBack.height = 0.463f.screenHeight();
			atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");
			new TexturedRect().SetSprite(atlas["rate.girl"], SpriteSetMode.textureAndSize).Style("bottom:0.003sh;left:-0.012sh;z-index:50;")
				.SetOuter(this).AppendTo(_container);

			windowText = new Label(0.043f.screenHeight(), TextAlign.left, TextVAlign.middle, null)
				.SetText(Localization.GetString("popup.fuelAdvWindow.text"))
				.Style("left:0.25sh;top:0.1sh;width:0.67sh;height:0.1842sh;").AppendTo(_container) as Label;
			
			
			showButton = new NotificationButtonGreen(Localization.GetString("popup.fuelAdvWindow.button.view"), ButtonTap)
				.Style("top:0.34sh;left:0.37sh;width:0.450sh;").AppendTo(_container) as NotificationButtonGreen;
			
			// Unlike the chest popup, escape closes this window; Remove pops the handler.
			LanteTra.Environment.current.PushEscapeAction(()=>
			{
				Close();
				return false;
			});
		}

		private void ButtonTap()
		{
			if(tankFull)
			{
				Close();
			}else
			if(DB.Advertisement.Advertisement.active.videoReady)
				DB.Advertisement.Advertisement.active.StartRewardedVideo((result) =>
				{
					switch (result)
					{
						case DB.Advertisement.VideoViewResult.finished:
							// The fuel value is logged before AddFuel, so the metric records the
							// level before the refill.
							Metrics.LogEvent("res.fuel.restore", new MetricEventParam[] { new MetricEventParam("advertisement", new MetricEventParam[] { new MetricEventParam("fuel", PlayerState.fuel) }) });
							Metrics.LogEvent("payment", new MetricEventParam[] { new MetricEventParam("advertisement", new MetricEventParam[] { new MetricEventParam("fuel.restore", "popup") }) });
							PlayerState.AddFuel(2);
							break;
					}
					
					// Runs for every video result, not only finished, so the texts always reflect
					// the current fuel against maxFuel.
					if(PlayerState.fuel < PlayerState.maxFuel)
					{
						showButton.SetLabelText(Localization.GetString("popup.fuelAdvWindow.button.more"));
						windowText.SetText(Localization.GetString("popup.fuelAdvWindow.text.2"));
					}else
					{
						showButton.SetLabelText(Localization.GetString("popup.fuelAdvWindow.button.next"));
						windowText.SetText(Localization.GetString("popup.fuelAdvWindow.text.3"));
						tankFull = true;
					}
				});
		}

		public override void Remove()
		{
			LanteTra.Environment.current.PopEscapeAction();
			Atlas.UnlockTemporary("popup");
			base.Remove();
		}
	}
}
