/*
 * Generic map icon built from a caller-given atlas sprite name, title and tap callback. It is
 * drawn as a pin, a background with the sprite centred on it, and a label. It keeps the base
 * finger tilt with its own pivot and angle factors. A tap plays the base sound and clears the
 * highlight before invoking the callback.
 */
using UnityEngine;
using System;
using LanteTra.UI;
using DB.Activty;
using DB.Environments;
using Font = LanteTra.UI.Font;
using Region = DB.Activty.Region;

namespace DB.GUI.CityMap
{
	public class CustomActivitiIcon : ActivitiIcon
	{
		TexturedRect pin;
		TexturedRect icon;
		TexturedRect background;
		Label label;
		Region region;
		Action tapAction;

		public CustomActivitiIcon(Region region, Activity activity, string iconName, string iconTitle, Action tapAction)
			: base(activity)
		{
			Style("width:0.2368sh;height:0.28sh;top:0.08sh;right:0px;");

			this.tapAction = tapAction;
			this.region = region;
			this.activity = activity;
			Atlas atlas = MapViewNew.mapAtlas;

			label = new Label(new LanteTra.UI.Unit(0.047f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top)
						.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1, 0.31f), 0.10f, 0.33f)
						.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), Font.FontColorFilling.verticalGradient)
						.Style("width:100%;height:0.045sh;bottom:0.24sh;")
						.AppendTo(this) as Label;

			pin = new TexturedRect()
				.SetSprite(atlas["activity.pin"], SpriteSetMode.textureAndSize)
				.Style("center:0px;bottom:0px;")
				.AppendTo(this) as TexturedRect;

			background = new TexturedRect()
				.SetSprite(atlas["activity.background"], SpriteSetMode.textureAndSize)
				.Style("center:0px;bottom:0.08sh;")
				.AppendTo(this) as TexturedRect;

			SetIcon(iconName);

			SetRaceName(iconTitle);

			PrepareToPerspective();
			// These are set after PrepareToPerspective. The x factor 0.24 makes vertical finger
			// offsets tilt this icon a little more than the boss icon's 0.2.
			iconPerspectiveSenterOffset = new Vector2(0.5f, 0.9f);
			iconPerspectiveAnglesKoef = new Vector2(0.24f, 0.6f);
		}

		public override void TapAction()
		{
			base.TapAction();

			// With a null tapAction only the base behaviour runs.
			if (tapAction != null)
			{
				tapAction();
			}
		}

		protected void SetRaceName(string name)
		{
			label.SetText(name);
		}

		protected void SetIcon(string iconName)
		{
			Atlas atlas = MapViewNew.mapAtlas;
			// The sprite is appended to background rather than to the icon, so it is centred
			// within the background.
			icon = new TexturedRect()
				.SetSprite(atlas[iconName], SpriteSetMode.textureAndSize)
				.Style("center:0px;middle:0px;")
				.AppendTo(background) as TexturedRect;
		}

		public override void Update()
		{
			base.Update();

		}
	}
}
