/*
 * Round buttons for notification popups, each 0.28 screen heights wide with a 0.045 screen-height
 * label font. The buy button shows a price with an embedded currency icon. The blue, green and
 * orange buttons show a plain title, and green and orange also darken their label when disabled.
 */
using System;
using UnityEngine;
using DB.GUI;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI
{
	public class NotificationBuyButton : ButtonShared
	{
		/// <summary>
		/// Gold prices use the silver-textured round sprite; every other type uses the blue sprite.
		/// </summary>
		public NotificationBuyButton(int cost, NotificationButtonType type, Action tapAction) : base(string.Empty, tapAction, type == NotificationButtonType.gold ? ButtonShared.TextureSprite.round_Silver : ButtonShared.TextureSprite.roundBig_Blue)
		{
			label.SetEmbedProcess(Helpers.DescIconDrow_45).SetFontSize(new Unit(0.045f, SUnit.screenHeight)).Style("top:0.0185sh;left:-0.0075sh;");
			// The markup puts the currency icon, drawn by the embed process set above, ahead of
			// the cost formatted with group separators. A type that is neither silver nor gold
			// leaves the label empty.
			if (type == NotificationButtonType.silver)
				this.SetLabelText(string.Format(Helpers.numberFormat, "<* e=silver.big;> {0:N}", cost));
			else if (type == NotificationButtonType.gold)
			{
				this.SetLabelText(string.Format(Helpers.numberFormat, "<* e=gold.big;> {0:N}", cost));
				label.color = new Color(0.973f, 0.796f, 0.262f);
			}
			this.Style("width:0.28sh;");
		}
	}

	public class NotificationButtonBlue : ButtonShared
	{
		public NotificationButtonBlue(string title, Action tapAction) : base(title, tapAction, ButtonShared.TextureSprite.roundBig_Blue)
		{
			label.SetFontSize(new Unit(0.045f, SUnit.screenHeight)).Style("top:0.0185sh;");
			// The title goes through string.Format with no arguments, so any braces in it must be
			// written as {{ and }}.
			this.SetLabelText(string.Format(Helpers.numberFormat, title));
			this.Style("width:0.28sh;");
		}
	}

	public class NotificationButtonGreen : ButtonShared
	{
		public NotificationButtonGreen(string title, Action tapAction) : base(title, tapAction, ButtonShared.TextureSprite.roundBig_Green)
		{
			label.SetFontSize(new Unit(0.045f, SUnit.screenHeight)).Style("top:0.0185sh;");
			this.SetLabelText(string.Format(Helpers.numberFormat, title));
			this.Style("width:0.28sh;");
		}

		public override ButtonShared Disable(bool desabled)
		{
			base.Disable(desabled);
			if (desabled)
			{
				// Only the disabling branch changes the label colour, to dark grey.
				this.label.color = new Color(0.2f, 0.2f, 0.2f);
			}
			return this;
		}
	}

	public class NotificationButtonOrange : ButtonShared
	{
		public NotificationButtonOrange(string title, Action tapAction) : base(title, tapAction, ButtonShared.TextureSprite.roundBig_Orange)
		{
			label.SetEmbedProcess(Helpers.DescIconDrow_45).SetFontSize(new Unit(0.045f, SUnit.screenHeight)).Style("top:0.0185sh;");
			this.SetLabelText(string.Format(Helpers.numberFormat, title));
			this.Style("width:0.28sh;");
		}

		public override ButtonShared Disable(bool desabled)
		{
			base.Disable(desabled);
			if (desabled)
			{
				this.label.color = new Color(0.2f, 0.2f, 0.2f);
			}
			return this;
		}
	}


}
