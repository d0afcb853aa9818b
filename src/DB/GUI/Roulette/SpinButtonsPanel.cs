/*
 * Bottom panel with a spin label and three spin buttons that slides in and out. Each frame it
 * reads the free-spin cooldown from RouletteDataManager and updates the middle advertising button:
 * disabled with a countdown while the cooldown runs, enabled once it has passed.
 */
using DB.Events;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Application = LanteTra.Application;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Roulette
{
	public class SpinButtonsPanel : Rect
	{
		public enum AdvertisingButtonState
		{
			isReady,
			isPreparing,
			needUpdate
		};

		public RouletteAdvertisingButton advButton;

		bool isNeedResetCooldown;
        int lastSecondValue;
		/// <summary>
		/// Static, so every panel instance shares this state and it outlives a rebuilt panel.
		/// </summary>
		public static AdvertisingButtonState advertisingButtonState = AdvertisingButtonState.isReady;

		public SpinButtonsPanel()
		{
			Style("left:0px;bottom:0sh;width:100%;height:0.23sh;");

			new Label(new Unit(0.0342f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top)
            .SetFontSize(new Unit(0.0568f, SUnit.screenHeight)).SetLineHeight(1).SDF_SetThreshold(0.05f, 0.5f)
            .SetText(Localization.GetString("roulette.spin.labelSpin")).Style("width:100%;height:0.05sh;z-index:5;top:0px;")
            .AppendTo(this);

            new RouletteChipsButton().Style("left:0.0815sh;bottom:0.03sh;").AppendTo(this);
			advButton = new RouletteAdvertisingButton().Style("center:0px;bottom:0.03sh;").AppendTo(this) as RouletteAdvertisingButton;
			new RouletteGoldButton().Style("right:0.0815sh;bottom:0.03sh;").AppendTo(this);
		}

		public void Come()
		{
			Animate(0.3f, CurvesPrefab.smoothStop, new Animations.Bottom(0.0f));
		}

		public void Leave()
		{
			// The offset equals the panel's 0.23sh height value.
			Animate(0.3f, CurvesPrefab.smoothStop, new Animations.Bottom(-0.23f));
		}
        
		public override void Update()
		{
			base.Update();

			UpdateAdvertismentButon();
		}

		/// <summary>
		/// Remaining cooldown in Application.localTime units, or 0 once that time has passed.
		/// </summary>
		public static int GetFreeCooldown()
		{
			if (Application.localTime > RouletteDataManager.freeRouletteCooldown)
				return 0;

			return RouletteDataManager.freeRouletteCooldown - Application.localTime;
		}

		/// <summary>
		/// A running cooldown forces isPreparing. At zero, needUpdate is kept so that ResetCooldown
		/// runs, which starts a new cooldown and turns the state to isPreparing on the next frame.
		/// </summary>
		void UpdateAdvertismentButon()
		{
			var freeCooldown = GetFreeCooldown();

			if (freeCooldown != 0)
				advertisingButtonState = AdvertisingButtonState.isPreparing;
			else
			if (advertisingButtonState != AdvertisingButtonState.needUpdate)
					advertisingButtonState = AdvertisingButtonState.isReady;

			switch (advertisingButtonState)
			{
				case AdvertisingButtonState.isReady:
				{
					advButton.SetCustomText();
					advButton.Disable(false);
				}
					break;
				case AdvertisingButtonState.isPreparing:
				{
					isNeedResetCooldown = false;
					advButton.Disable();
					// The text is rebuilt only when the value changes; 3725 shows as 01:02:05.
					if (lastSecondValue != freeCooldown)
						lastSecondValue = freeCooldown;
					else
						return;
					int hours = freeCooldown / 3600;
					int remainder = freeCooldown % 3600;
					int minutes = remainder / 60;
					int seconds = remainder % 60;
					if(advButton != null)
					advButton.SetText(string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds));
				}
					break;
				case AdvertisingButtonState.needUpdate:
				{
					ResetCooldown();
				}
					break;
				default:
				break;
			}
		}

		/// <summary>
		/// Sets the cooldown 900 units past now and raises the free-roulette event with false.
		/// </summary>
		public static void ResetCooldown()
		{
			RouletteDataManager.freeRouletteCooldown = Application.localTime + 900;
			Manager.Roulette_FreeRouletteChanged(false);
		}

	}
}
