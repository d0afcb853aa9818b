/*
 * Garage button that opens the roulette screen by pushing a RouletteTK toolkit onto the garage
 * GUI. It stays hidden until the rouletteAvailable progress flag is set, either when it is built
 * or later through a progress-changed event. Its Enable and Disable slide it in and out.
 */
using DB.Events;
using DB.GUI.Controllers;
using DB.Progress;
using LanteTra.UI;
using UnityEngine;
using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Roulette
{
	public class RouletteIcon : Rect
	{
		OwnerGarage garageGui;

		TexturedRect iconRect;

		private Atlas garageAtlas;

		TexturedRect chestRect;

		private bool rouletteAvailable;

		public RouletteIcon(OwnerGarage garageGui)
		{
			name = "roulette";

			this.garageGui = garageGui;

			Style("width:0.1894sh;height:0.19sh;top:0.45sh;right:0.0302sh;").AppendToRoot();
			iconRect =
				new TexturedRect().
					Style("center:0px;top:0.0sh;").
					AppendTo(this) as TexturedRect;

			iconRect.SetSprite(Atlas.Get("garage")["roulette"]);

			onTap += TapAction;

			// The progress listener is subscribed only while the flag is unset, and
			// ProgressFlagChanged reveals the icon when that flag changes.
			if (!GameProgress.GetFlag(ProgressFlag.rouletteAvailable))
			{
				Manager.onProgressChanged += ProgressFlagChanged;
				Hide();
				rouletteAvailable = false;
			}
			else
			{
				rouletteAvailable = true;
			}
		}

		private void ProgressFlagChanged(Common_ProgressChanged evnt)
		{
			if (evnt.flag == ProgressFlag.rouletteAvailable)
			{
				Show();
				rouletteAvailable = true;
			}
		}

		void TapAction(Element pSender, Event pEvent)
		{
			if (!garageGui.allowToolkitChange)
				return;

			garageGui.PushToolkit(new RouletteTK());
		}

		public void Enable()
		{
			if (!rouletteAvailable)
				return;

			Show();
			Animate(0.3f, CurvesPrefab.smoothStartMiddle,
				new Animations.Right(0.0302f)
				);
		}

		/// <summary>
		/// Slides the icon to right -0.21 and hides it only once the animation ends; does nothing
		/// while the roulette is unavailable.
		/// </summary>
		public void Disable()
		{
			if (!rouletteAvailable)
				return;

			Animate(0.3f, CurvesPrefab.smoothStartMiddle, () => { Hide(); },
				new Animations.Right(-0.21f)
				);
		}
	}
}
