/*
 * Shows one centered, localized heating-progress message at a time, fading its text and drop
 * shadow in over 0.3 seconds. A static reference to the live instance lets a new notification, or
 * RemoveCorrent, take down the previous one.
 */
using System.Collections.Generic;

using UnityEngine;

using DB.UI;
using LanteTra.UI;

using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Race.Heating
{
	public class ProgressNotification : Rect
	{
		Label label;

		/// <summary>
		/// Only instance allowed on screen; Remove clears it when this instance goes.
		/// </summary>
		static ProgressNotification current;

		Color bonusShadow = new Color(0.047f, 0.098f, 0.16f);
		Vector2 bonusShadowOffset = new Vector2(-4, 4);

		public const float animationDelay = 1.0f;

		public ProgressNotification(int heatingProgress)
		{
			// Replaces any live notification before appending itself, so quick successive steps
			// don't stack.
			if (current != null && !current.removed)
			{
				current.Remove();
			}

			Style("center:0px;top:0.17sh;z-index:10;")
				.AppendToRoot();

			label = new Label(new ScreenHeight(0.065f), Font.TextAlign.center, Font.TextVAlign.top)
				.SetText(LanteTra.Localization.GetFormatetString("race.heating.heatProgress", new object[] { heatingProgress }), false)
				.SDF_SetThreshold(0.1f, 0.4f)
				.SetColorFilling(new Color(1.0f, 0.933f, 0.38f), new Color(1.0f, 0.956f, 0.905f), Font.FontColorFilling.verticalGradient)
				.SDF_Effect_DropShadow(bonusShadow, 0.4f, 0.1f, bonusShadowOffset)
				.Style("width:0.90sh;height:0.0658sh;center:0px;middle:0px;color:#fff0;")
				.AppendTo(this)
				.SetOuter(root) as Label;

			current = this;

			Apeear();
		}

		void Apeear()
		{
			// The shadow animates from zero alpha to full, and the label color from the
			// transparent #fff0 in its style to white.
			Color fadeColor = bonusShadow;
			fadeColor.a = 0.0f;

			label.Animate(0.3f,
				new Animations.Label.Shadow(fadeColor, 0.4f, 0.1f, bonusShadowOffset, bonusShadow, 0.4f, 0.1f, bonusShadowOffset),
				new Animations.Color(Color.white)
			);
		}

		public override void Remove()
		{
			if (current == this)
				current = null;

			base.Remove();
		}

		public static void RemoveCorrent()
		{
			if (current != null && !current.removed)
			{
				current.Remove();
				current = null;
			}
		}
	}
}
