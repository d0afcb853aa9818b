/*
 * Renders one owned car as a selectable tile with a background sprite, a border, the car's
 * thumbnail, its rating and a class badge in the top-right corner. A tap only passes the slot to
 * the callback given at construction. The owner then calls Select or Deselect, which swap the
 * border color and background sprite. Each of them returns early when the slot is already in that
 * state.
 */
using System;
using UnityEngine;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using DB.Progress;
using DB.Progress.MetaData;
using DB.GUI.Tutorial.Features;
using DB.GUI.Cameras;
using LanteTra;
using DB.Cars;
using DB.Environments;

namespace DB.GUI.Garage.Cars
{
	public class CarSlot:TexturedRect
	{
		Color borderActive = new Color(0.914f, 0.932f, 0.341f);
		Color borderInactive = new Color(0.557f, 0.832f, 0.953f);
		Border border;
		public readonly Car car;
		Atlas atlas;
		bool selected = false;

		public CarSlot(DB.Cars.Car car, Action<CarSlot> onSelected):base()
		{
			this.car = car;
			this.atlas = Atlas.Get("ownCars");
			SetSprite(atlas["slot.back.unselected"]).Style("width:0.3223sh;");

			border = new Border(new Unit(2f)).
				Style("width:100%;height:100%;color:#8ed6f3;z-index:10;").
				IgnoreEvents(true).
				AppendTo(this) as Border;

			border.color = borderInactive;

			// The car's physics is prewarmed only when no thumbnail texture is cached, and this
			// happens before GetThumbTexture is called.
			if(car.thumbsTexture == null)
			{
				car.physic.Prewarm(300);
			}

			var texture = car.GetThumbTexture();
			new TexturedRect().SetTexture(texture).
				Style("middle:0px;center:0px;width:0.2723sh;height:0.1460sh;").
				AppendTo(this);

			DB.Cars.CarScores scores = car.GetCarScores();

			// The corner anchor carries both the class badge sprite and the rating label. A class
			// other than A, B or C leaves it with no sprite.
			var cornerAnchor = new TexturedRect().
				Style("right:2px;top:2px;z-index:10;").
				AppendTo(this) as TexturedRect;

			new Label(new Unit(0.033f, SUnit.screenHeight), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top).
				SetText(scores.rating.ToString()).
				Style("width:0.05sh;height:0.0263sh;right:0.001sh;top:-0.005sh;").
				AppendTo(cornerAnchor);

			switch(car.prefab.carClass)
			{
				case CarClass.A:
					cornerAnchor.SetSprite(atlas["carType.a"]);
					break;
				case CarClass.B:
					cornerAnchor.SetSprite(atlas["carType.b"]);
					break;
				case CarClass.C:
					cornerAnchor.SetSprite(atlas["carType.c"]);
					break;
			}

			// The lambda captures onSelected, so a null callback makes taps do nothing.
			OnTap((e, a)=>
			{
				if(onSelected != null)
					onSelected(this);
			});
		}

		public void Select()
		{
			if(selected)
				return;

			// The flag is set before the sprite swap, so later calls hit the early return and
			// don't set the sprite again.
			selected = true;
			border.color = borderActive;
			SetSprite(atlas["slot.back.selected"], SpriteSetMode.textureOnly, 0, 0);
		}

		public void Deselect()
		{
			if(!selected)
				return;

			selected = false;
			border.color = borderInactive;
			SetSprite(atlas["slot.back.unselected"], SpriteSetMode.textureOnly, 0, 0);
		}
	}
}
