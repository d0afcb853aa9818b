/*
 * A toolbar entry made of an icon above a localized title, with a tap callback. The entry is built
 * empty in the constructor and filled later through chainable SetIconData and BindAction calls.
 */
using System;
using LanteTra;
using LanteTra.UI;
using Font = LanteTra.UI.Font;

namespace DB.Environments.PhotoStudio
{
	public class ToolIcon : Rect
	{
		Atlas atlas;
		Label title;
		TexturedRect icon;
		Action<ToolIcon> tapAction;

		public ToolIcon()
		{
			BaseInit();
			CreateGUI();
			BindEvents();
		}

		void BaseInit()
		{
			this.atlas = Atlas.Get("photoStudio");
			this.Style("height:100%;width:0.184sh;");
		}

		void CreateGUI()
		{
			// The title fills the bottom 0.058sh, and the icon is raised 0.015sh above center to
			// clear it.
			this.title = new Label(new ScreenHeight(0.035f), Font.TextAlign.center, Font.TextVAlign.top)
				.Style("width:100%;height:0.058sh;bottom:0px;")
				.AppendTo(this) as Label;

			this.icon = new TexturedRect()
				.Style("center:0sh;middle:-0.015sh;")
				.AppendTo(this) as TexturedRect;
		}

		/// <summary>
		/// Takes a localization key and an atlas sprite name. It can be called only after
		/// construction, since title and icon already exist.
		/// </summary>
		public ToolIcon SetIconData(string titleLocal, string iconName)
		{
			this.title.SetText( Localization.GetString(titleLocal) );
			// textureAndSize makes the icon take the sprite's own size, unlike the fixed-size
			// rects elsewhere.
			this.icon.SetSprite( this.atlas[iconName], SpriteSetMode.textureAndSize );

			return this;
		}

		public ToolIcon BindAction(Action<ToolIcon> tapAction)
		{
			this.tapAction = tapAction;
			return this;
		}

		void BindEvents()
		{
			// The field is read at tap time, so BindAction may be called after construction and a
			// null action ignores the tap.
			this.onTap+=(s, e)=>{ 
				if(tapAction!=null)
					tapAction(this);
			};
		}
	}
}
