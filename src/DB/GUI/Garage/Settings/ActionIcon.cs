/*
 * A tappable tile that pairs an icon sprite from the "carSettings" atlas with a stroked, localized
 * caption, both picked by ActionIconType. SetAction passes the tile's own type to the handler, so
 * one handler can serve several tiles.
 */
using LanteTra.UI;

using System;
using Font = LanteTra.UI.Font;

namespace DB.GUI.Garage.Settings
{
	public class ActionIcon: Rect
	{
		/// <summary>
		/// Kept so the tap delegate can tell the handler which tile was tapped.
		/// </summary>
		ActionIconType iconType;

		public ActionIcon(ActionIconType type)
		{
			Atlas atlas = Atlas.Get("carSettings");

			Style("width:0.16sh;height:0.125sh;");

			iconType = type;

			TexturedRect icon = new TexturedRect()
				.Style("center:0px;")
				.AppendTo(this) as TexturedRect;

			Label labelIcon = new Label(new ScreenHeight(0.03f), 
				Font.TextAlign.center, 
				Font.TextVAlign.top,
				null)
				.SDF_SetThreshold()
				.SDF_Effect_Stroke(UnityEngine.Color.black, 0.5f, 0.4f)
				.Style("height:0.04sh;width:100%;bottom:0px;")
				.AppendTo(this) as Label;

			// Only the apply icon is shifted down 0.01sh. A type not listed here leaves the icon
			// and caption empty.
			switch(type)
			{
			case ActionIconType.apply:
				icon.SetSprite(atlas["actions.icon.apply"], SpriteSetMode.textureAndSize).top = new ScreenHeight(0.01f);
				labelIcon.SetText(LanteTra.Localization.GetString("settings.gui.applay"));
				
				break;

			case ActionIconType.byDefault:
				icon.SetSprite(atlas["actions.icon.byDefault"], SpriteSetMode.textureAndSize).top = new ScreenHeight(0.0f);
				labelIcon.SetText(LanteTra.Localization.GetString("settings.gui.byDefault"));
				break;

			case ActionIconType.revert:
				icon.SetSprite(atlas["actions.icon.revert"], SpriteSetMode.textureAndSize).top = new ScreenHeight(0.0f);
				labelIcon.SetText(LanteTra.Localization.GetString("settings.gui.revert"));
				break;

			case ActionIconType.presets:
				icon.SetSprite(atlas["actions.icon.presets"], SpriteSetMode.textureAndSize).top = new ScreenHeight(0.0f);
				labelIcon.SetText(LanteTra.Localization.GetString("settings.gui.presets"));
				break;

			case ActionIconType.testdrive:
				icon.SetSprite(atlas["actions.icon.testdrive"], SpriteSetMode.textureAndSize).top = new ScreenHeight(0.0f);
				labelIcon.SetText(LanteTra.Localization.GetString("settings.gui.testdrive"));
				break;
			}
		}

		/// <summary>
		/// Adds to onTap rather than replacing it, so each call adds another handler; returns this
		/// for chaining.
		/// </summary>
		public ActionIcon SetAction(Action<ActionIconType> action)
		{
			onTap += delegate
			{
				action(iconType);
			};
			return this;
		}
	}
}
