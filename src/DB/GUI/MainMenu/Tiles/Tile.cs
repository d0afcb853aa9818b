/*
 * Base class for main-menu tiles. It sets width and height from a size preset, loads the mainMenu
 * atlas, and creates a border frame and a background rect that subclasses draw onto.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.MainMenu.Tiles
{
	public class Tile : LanteTra.UI.Rect
	{
		public enum TileSize : int
		{
			micro,
			small,
			wide,
			tall
		}

		protected LanteTra.UI.Border			border;
		public LanteTra.UI.TexturedRect		back;
		protected Atlas						atlas;

		public Tile(TileSize size)
		{
			// Sizes are in screen-height units; for example, a small tile on a 1000 px tall screen
			// is 421 by 296 px. An undefined enum value leaves both sizes unset.
			switch (size)
			{
				case TileSize.micro:
					width	= new LanteTra.UI.ScreenHeight(0.121f);
					height  = new LanteTra.UI.ScreenHeight(0.121f);
					break;
				case TileSize.small:
					width	= new LanteTra.UI.ScreenHeight(0.421f);
					height  = new LanteTra.UI.ScreenHeight(0.296f);
					break;
				case TileSize.wide:
					width	= new LanteTra.UI.ScreenHeight(0.63f);
					height  = new LanteTra.UI.ScreenHeight(0.296f);
					break;
				case TileSize.tall:
					width	= new LanteTra.UI.ScreenHeight(0.421f);
					height  = new LanteTra.UI.ScreenHeight(0.586f);
					break;
			}

			atlas		= Atlas.Get("mainMenu");

			// The border sits above the content at z-index 20 and ignores events, so taps reach
			// the tile.
			border		= new LanteTra.UI.Border(new LanteTra.UI.ScreenHeight(0.0486f)).SetSprite(this.atlas["tile.border"], new Unit(37)).
						Style("width:100%;height:100%;z-index:20;").IgnoreEvents(true).AppendTo(this) as Border;
			back		= new LanteTra.UI.TexturedRect().Style("width:100%;height:100%;pixel-correction:0.0223#sh;").AppendTo(this) as TexturedRect;
		}
	}
}
