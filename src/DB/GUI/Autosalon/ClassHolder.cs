/*
 * Draws one car class as a tile in the class picker, using autosalon atlas sprites chosen by
 * index. The tile has a picture, a light-blue border, and a dark bottom bar that holds the class
 * icon and a localized title. EnableSales puts a sale badge above the border.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;

namespace DB.GUI.Autosalon
{
	public class ClassHolder:TexturedRect
	{

		private Border border;

		public ClassHolder(int index){

			Atlas atlas = Atlas.Get("autosalon");
			// The index picks both "class.picture.N" here and "class.icon.N" below, so the atlas
			// needs a matching pair for every index used.
			SetSprite(atlas["class.picture."+index],SpriteSetMode.textureAndSize);

			border = new Border(new Unit(2))
				.Style("width:100%;height:100%;color:#8ed6f3;z-index:10;")
				.IgnoreEvents(true)
				.AppendTo(this) as Border;

			Element holder = new TexturedRect()
				.Style("width:100%;height:0.0894sh;color:#000d;bottom:0px;")
				.AppendTo(this);

			Element icon = new TexturedRect().SetSprite(atlas["class.icon."+index],SpriteSetMode.textureAndSize)
				.Style("left:0.2276sh;top:0.02sh;")
				.AppendTo(holder);

			Label label = new Label(new Unit(0.06f,SUnit.screenHeight),TextAlign.right,TextVAlign.top)
				.SetText(Localization.GetString("autoaslon.class.title"))
				.Style("width:0.2171sh;height:0.0592sh;right:0.13sh;top:0.008sh;")
				.AppendTo(holder) as Label;

			
		}

		/// <summary>
		/// Each call appends another badge; the caller calls it at most once per tile.
		/// </summary>
		public void EnableSales(){
			new TexturedRect().SetSprite(Atlas.Get("autosalon")["class.sale"],SpriteSetMode.textureAndSize)
				.Style("left:0.02sh;top:0.02sh;z-index:20;")
				.AppendTo(this);
		}
		
	}
}
