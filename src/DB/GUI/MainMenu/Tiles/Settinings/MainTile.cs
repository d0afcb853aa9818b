/*
 * A small main-menu tile that only draws the settings entry: its background sprite, a dark header
 * strip along the bottom with the localized title, and a centred icon. This class attaches no tap
 * handler.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using Font = LanteTra.UI.Font;

namespace DB.GUI.MainMenu.Tiles.Settinings
{
	public class MainTile : Tile
	{
		public MainTile() : base(Tile.TileSize.small)
		{
			back.SetSprite(atlas["tile.back.config"]);

			Element header		= new TexturedRect().Style("width:100%;height:0.0697sh;bottom:0px;color:#000c;").AppendTo(back);
			Element headerLabel	= new Label(new ScreenHeight(0.046f), Font.TextAlign.center, Font.TextVAlign.top).SetText(Localization.GetString("mainMenu.settings.tile.title")).Style("width:100%;top:0.005sh;").AppendTo(header);

			Element iteam		= new TexturedRect().SetSprite( atlas["icon.config"], SpriteSetMode.textureAndSize).Style("center:0.006sh;middle:-0.028sh;").AppendTo(back);
		}
	}
}
