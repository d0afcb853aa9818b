/*
 * Builds one row of a chest-contents panel from screen-height-sized parts: an icon, a localized
 * description chosen by index, and a large count label. SetCount then rewrites the count and greys
 * the whole row when the count is zero. It undoes the grey once the count is non-zero again.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.PremiumShop
{
	public class ContentHolder : Rect
	{
		private Label label;
		private Label descLabel;
		private TexturedRect icon;
		/// <summary>
		/// True while the row is greyed out, so SetCount changes colours only when switching
		/// between the two states.
		/// </summary>
		bool dark = false;

		public ContentHolder(int index, Element parent)
		{
			Style("width:0.3289sh;height:0.0855sh;").AppendTo(parent);

			icon = new TexturedRect().AppendTo(this).Style("middle:0px;") as TexturedRect;

			var chests = Atlas.Get("chests");

			descLabel = new Label(new Unit(0.027f, SUnit.screenHeight), TextAlign.left, TextVAlign.top).SDF_SetThreshold(0.15f, 0.5f).Style("width:0.2sh;left:0.1sh;top:0.05sh;").AppendTo(this) as Label;

			// Indexes 0 to 5 pick the sprite and text. Any other index skips both SetSprite and
			// SetText.
			switch (index)
			{
				case 0:
					icon.SetSprite(chests["icon.silver"]);
					descLabel.SetText(Localization.GetString("storage.chests.content.silver"));
					break;
				case 1:
					icon.SetSprite(chests["icon.gold"]);
					descLabel.SetText(Localization.GetString("storage.chests.content.gold"));
					break;
				case 2:
					icon.SetSprite(chests["icon.resource"]);
					descLabel.SetText(Localization.GetString("storage.chests.content.resource"));
					break;
				case 3:
					icon.SetSprite(chests["icon.booster.normal"]);
					descLabel.SetText(Localization.GetString("storage.chests.content.normal"));
					break;
				case 4:
					icon.SetSprite(chests["icon.booster.special"]);
					descLabel.SetText(Localization.GetString("storage.chests.content.special"));
					break;
				case 5:
					icon.SetSprite(chests["icon.booster.legenadry"]);
					descLabel.SetText(Localization.GetString("storage.chests.content.legendary"));
					break;
			}

			// This placeholder text stays until SetCount is first called.
			label = new Label(new Unit(0.06f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
				.SetColorFilling(Color.white)
				.SetText("5K-15K").Style("left:0.0986sh;width:0.22sh;height:0.0657sh;top:-0.01sh;").AppendTo(this) as Label;
		}

		public void SetCount(int min)
		{
			// Zero prints dashes, drops the icon's saturation to 0 and greys both labels. A later
			// SetCount(3) prints the number with an x prefix, disables the correction and restores
			// white.
			if (min == 0)
			{
				label.SetText("- - -");
				if (dark == false)
				{
					icon.Render_Correction(RMode_Correction.saturation).saturation = 0;
					label.color = new Color(0.5f, 0.5f, 0.5f);
					descLabel.color = new Color(0.5f, 0.5f, 0.5f);
				}
				dark = true;
			}
			else
			{
				label.SetText(string.Format(Helpers.numberFormat, "x{0:N}", min));
				if (dark == true)
				{
					icon.Render_Correction(RMode_Correction.disabled);
					label.color = Color.white;
					descLabel.color = Color.white;
				}
				dark = false;
			}
		}
	}
}
