/*
 * Draws one dealer car as a selectable tile in the horizontal car strip. The tile has an atlas
 * background, a light-blue border, a class badge with the rating, a marker for cars the player
 * already owns, a sale badge, and a car icon that arrives asynchronously from an asset bundle. A
 * tap passes the slot to the owner's callback, and Select and Deselect swap the border color and
 * background sprite.
 */
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using UnityEngine;

namespace DB.GUI.Autosalon
{
	public class CarSlot:TexturedRect
	{
		Border border;
		public readonly Cars.DealerInstanceData instanceData;
		Atlas atlas;
		
		bool selected;

		/// <summary>
		/// Yellow marks the selected slot and light blue the others; the constructor starts every
		/// slot with the inactive color.
		/// </summary>
		Color borderActive = new Color(0.914f,0.932f,0.341f);
		Color borderInactive = new Color(0.557f,0.832f,0.953f);

		public CarSlot(Cars.DealerInstanceData instanceData,System.Action<CarSlot> onSelected){
			this.instanceData = instanceData;
			atlas = Atlas.Get("autosalon");
			SetSprite(atlas["slot.back.unselected"],SpriteSetMode.textureAndSize).Style("width:0.3223sh;");

			border = new Border(new Unit(2))
				.Style("width:100%;height:100%;color:#8ed6f3;z-index:10;")
				.IgnoreEvents(true)
				.AppendTo(this) as Border;
			border.color = borderInactive;
			
			// The bundle arrives through a callback, so the slot may already be removed by then.
			// If it is removed, or the bundle has no icon for this model, nothing is added.
			BundleManager.GetBundle("bmp_autosalon",(bundle)=>{
				
				if(removed){return;}
				
				Texture texture = bundle.GetObjectOrNull<Texture>("slot.icon."+instanceData.model);
				if(texture == null){return;}
				Element car = new TexturedRect().SetTexture(texture)
					.Style("center:0px;middle:0px;")
					.AppendTo(this);
				
				// The icon size is its pixel size divided by 760, in screen heights. For example,
				// a texture 380 pixels wide becomes 0.5sh wide whatever the device resolution.
				car.width = new Unit((float)texture.width/760f,SUnit.screenHeight);
				car.height = new Unit((float)texture.height/760f,SUnit.screenHeight);
				
			});
			
			TexturedRect ratingHolder = new TexturedRect()
				.Style("right:2px;top:2px;z-index:10;")
				.AppendTo(this) as TexturedRect;
			
			new Label(new Unit(0.033f,SUnit.screenHeight),TextAlign.center,TextVAlign.top)
				.SetText(instanceData.rating.ToString())
				.Style("width:0.05sh;height:0.0263sh;right:0.001sh;top:-0.005sh;")
				.AppendTo(ratingHolder);
			
			// Only classes A, B and C get a badge sprite; a car of any other class keeps the
			// rating text on an empty holder.
			switch(instanceData.carClass){
			case Cars.CarClass.A:
				ratingHolder.SetSprite(atlas["carType.a"],SpriteSetMode.textureAndSize);
				break;
			case Cars.CarClass.B:
				ratingHolder.SetSprite(atlas["carType.b"],SpriteSetMode.textureAndSize);
				break;
			case Cars.CarClass.C:
				ratingHolder.SetSprite(atlas["carType.c"],SpriteSetMode.textureAndSize);
				break;
			}
			
			if(Cars.Car.IsOwned(instanceData.model)){
				new TexturedRect().SetSprite(atlas["slot.ready"],SpriteSetMode.textureAndSize)
					.Style("left:2px;top:2px;")
					.AppendTo(this);
			}

			if(instanceData.carPrice.currentSale!=DB.Environments.PriceSale.none){
				// The sprite name uses the numeric sale value: a sale whose enum value is 2
				// selects "slot.sale_2".
				new TexturedRect().SetSprite(atlas["slot.sale_"+(int)instanceData.carPrice.currentSale],SpriteSetMode.textureAndSize)
					.Style("top:0.01sh;left:0.01sh;z-index:10;")
					.AppendTo(this);
			}
			
			OnTap((s,e)=>{
				if(onSelected!=null) onSelected(this);
			});
		}

		/// <summary>
		/// The selected flag makes repeated calls skip the color and sprite swap.
		/// </summary>
		public void Select(){
			if(selected) return;
			selected = true;
			border.color = borderActive;
			SetSprite(atlas["slot.back.selected"],SpriteSetMode.textureOnly);
		}
		
		public void Deselect(){
			if(!selected) return;
			selected = false;
			border.color = borderInactive;
			SetSprite(atlas["slot.back.unselected"],SpriteSetMode.textureOnly);
		}
	}
}
