/*
 * One cell of the chest-content panel: an icon and a description picked by index 0 to 5, and a
 * large label showing a min-max count. Indices outside 0 to 5 get neither an icon sprite nor a
 * description. SetCount chooses the count format and greys the cell out when the maximum is zero.
 */
using DSDK = LanteTra;
using UnityEngine;

namespace DB.GUI.Garage.Storage.Chests_Old
{
	public class ContantHolder : DSDK.UI.Rect
	{
		private DSDK.UI.Label label;
		private DSDK.UI.Label descLabel;
		private DSDK.UI.TexturedRect icon;

		public ContantHolder(int index)
		{
			Style("width:0.3289sh;height:0.0855sh;");
			icon = new DSDK.UI.TexturedRect().AppendTo(this).Style("middle:0px;") as DSDK.UI.TexturedRect;

			DSDK.UI.Atlas atlas = DSDK.UI.Atlas.Get("chests");

			descLabel = new DSDK.UI.Label(new DSDK.UI.Unit(0.027f, DSDK.UI.SUnit.screenHeight), DSDK.UI.Font.TextAlign.left, DSDK.UI.Font.TextVAlign.top, null)
				.SDF_SetThreshold(0.15f, 0.5f)
				.Style("width:0.2sh;left:0.1sh;top:0.05sh;").AppendTo(this) as DSDK.UI.Label;

			switch (index)
			{
				case 0:
					icon.SetSprite(atlas["icon.silver"], DSDK.UI.SpriteSetMode.textureAndSize);
					descLabel.SetText(DSDK.Localization.GetString("storage.chests.content.silver"));
					break;
				case 1:
					icon.SetSprite(atlas["icon.gold"], DSDK.UI.SpriteSetMode.textureAndSize);
					descLabel.SetText(DSDK.Localization.GetString("storage.chests.content.gold"));
					break;
				case 2:
					icon.SetSprite(atlas["icon.resource"], DSDK.UI.SpriteSetMode.textureAndSize);
					descLabel.SetText(DSDK.Localization.GetString("storage.chests.content.resource"));
					break;
				case 3:
					icon.SetSprite(atlas["icon.booster.normal"], DSDK.UI.SpriteSetMode.textureAndSize);
					descLabel.SetText(DSDK.Localization.GetString("storage.chests.content.normal"));
					break;
				case 4:
					icon.SetSprite(atlas["icon.booster.special"], DSDK.UI.SpriteSetMode.textureAndSize);
					descLabel.SetText(DSDK.Localization.GetString("storage.chests.content.special"));
					break;
				case 5:
					icon.SetSprite(atlas["icon.booster.legenadry"], DSDK.UI.SpriteSetMode.textureAndSize);
					descLabel.SetText(DSDK.Localization.GetString("storage.chests.content.legendary"));
					break;
			}

			// Count label, rewritten by every SetCount call.
			label = new DSDK.UI.Label(new DSDK.UI.Unit(0.06f, DSDK.UI.SUnit.screenHeight), DSDK.UI.Font.TextAlign.left, DSDK.UI.Font.TextVAlign.top, null)
				.SetColorFilling(Color.white, DSDK.UI.Font.FontColorFilling.solid)
				.SetText("5K-15K").Style("left:0.0986sh;width:0.22sh;height:0.0657sh;top:-0.01sh;").AppendTo(this) as DSDK.UI.Label;
		}

		/// <summary>
		/// Tracks the greyed-out look so the render correction and colors are changed only when the
		/// look actually switches.
		/// </summary>
		private bool dark;
		public void SetCount(int min, int max)
		{

			// A maximum of 0 means the chest holds none of this item: the cell shows dashes, and
			// the icon is desaturated and the label greyed.
			if (max == 0)
			{
				label.SetText("- - -");
				if (!dark)
				{
					icon.Render_Correction(DSDK.UI.RMode_Correction.saturation).saturation = 0f;
					label.color = new Color(0.5f, 0.5f, 0.5f);
				}
				dark = true;
			}
			else
			{
				if (max >= 1000)
				{
					// Values of 1000 or more are shown in thousands with integer division; for
					// example, 5000 to 15000 passes 5 and 15 to the localized format.
					label.SetText(DSDK.Localization.GetFormatetString("storage.chests.content.thousand", min / 1000, max / 1000));
				}
				else
				{
					// Smaller ranges are shown directly; for example, min 3 and max 7 show "x3-7".
					label.SetText(string.Format("x{0}-{1}", min, max));
				}

				if (dark)
				{
					icon.Render_Correction(DSDK.UI.RMode_Correction.disabled);
					label.color = Color.white;
				}
				dark = false;
			}


		}
	}
}
