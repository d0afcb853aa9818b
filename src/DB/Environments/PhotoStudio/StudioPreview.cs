/*
 * A selectable card for one studio name, with glow, border, dark title strip and background image.
 * The title text and image are chosen by the studio name. Tapping the card passes the name to the
 * select callback.
 */
using System;
using LanteTra;
using LanteTra.UI;
using Font = LanteTra.UI.Font;

namespace DB.Environments.PhotoStudio
{
	public class StudioPreview : Rect
	{
		private readonly string studio;
		private readonly Action<string> selectAction;

		Atlas atlas;
		Label title;

		Panel border;
		TexturedRect background;

		public StudioPreview(string studio, Action<string> selectAction)
		{
			this.studio = studio;
			this.selectAction = selectAction;

			BaseInit();
			CreateGUI();
			BindEvents();
		}

		void BaseInit()
		{
			// z-index 30 stacks the card above the selector's tiled background at 10.
			this.Style("width:0.3144sh;height:0.4473sh;z-index:30;");
			this.atlas = Atlas.Get("photoStudio");
		}

		void CreateGUI()
		{
			CreateBorder();
			CreateTitle();
			CreateBackground();
		}

		void CreateBorder()
		{
			// Sized 0.055sh beyond the card on each side with negative pixel correction and
			// z-index -2, so the glow shows as a halo behind it.
			Element glow = new Panel(new ScreenHeight(0.05f))
				.SetSprite(atlas["selector.slot.glow"], new Unit(19))
				.Style("width:100%;height:100%;pixel-correction:-0.055#sh;z-index:-2;color:#fff5;").SetOuter(true)
				.AppendTo(this);

			// The border is drawn on top at z-index 30, above the background at 5 and the title
			// strip at 10.
			border = new Panel(new ScreenHeight(0.0066f))
				.SetSprite(atlas["selector.slot.border"], new Unit(5))
				.Style("width:100%;height:100%;z-index:30;")
				.AppendTo(this) as Panel;
		}

		void CreateTitle()
		{
			// The strip is inset by 0.004sh on three sides so it stays inside the border.
			Element holder = new TexturedRect()
				.Style("bottom:0px;width:100%;height:0.078sh;pixel-correction:0,0.004,0.004,0.004#sh;color:#000a;z-index:10;")
				.AppendTo(this);

			title = new Label(new ScreenHeight(0.05f), Font.TextAlign.center, Font.TextVAlign.top)
				.Style("width:100%;height:0.06sh;top:0.01sh;")
				.AppendTo(holder) as Label;
			// "AR" and "XR_Simple" share one title. Any other name leaves the label empty.
			switch (studio)
			{
				case "AR":
				case "XR_Simple":
					this.title.SetText(Localization.GetString("photoStudio.name.xr"));
					break;
				case "Garage":
					this.title.SetText(Localization.GetString("photoStudio.name.garage"));
					break;
				case "Port":
					this.title.SetText(Localization.GetString("photoStudio.name.port"));
					break;
			}
		}
		
		void CreateBackground()
		{
			// The 0.004sh correction keeps the image inside the 0.0066sh border.
			background = new TexturedRect().Style("width:100%;height:100%;z-index:5;pixel-correction:0.004#sh;")
				.AppendTo(this) as TexturedRect;
			// The same names pick the sprite as in CreateTitle. An unmatched name leaves the rect
			// without a sprite.
			switch (studio)
			{
				case "AR":
				case "XR_Simple":
					background.SetSprite(atlas["studio.xr"], SpriteSetMode.textureOnly);
					break;
				case "Garage":
					background.SetSprite(atlas["studio.garage"], SpriteSetMode.textureOnly);
					break;
				case "Port":
					background.SetSprite(atlas["studio.port"], SpriteSetMode.textureOnly);
					break;
			}
		}

		void BindEvents()
		{
			// The callback is checked at tap time, so a null action makes taps do nothing.
			this.onTap+=(s, e)=>{ 
				if(selectAction!=null)
					selectAction(studio);
			};
		}
	}
}
