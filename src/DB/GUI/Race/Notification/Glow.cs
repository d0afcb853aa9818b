/*
 * Flash effect behind a notification line, made of a tinted glow sprite and a stretched flare
 * copy. The constructor sizes both from a scale factor and leaves them transparent and hidden.
 * Appear then fades them in and out while widening and flattening the flare.
 */
using LanteTra.UI;
using UnityEngine;

using Animations = LanteTra.UI.Animations;
using Vector2 = UnityEngine.Vector2;
using Color = UnityEngine.Color;

namespace DB.GUI.Race.Notification
{
	public class Glow : TexturedRect
	{
		public enum SptiteType
		{
			positive,
			negative,
			bonus,
		}

		private TexturedRect flare;
		private Element flareHolder;

		private Color appearColor;

		public Glow(Element parent, SptiteType spriteType, float flareScale)
		{
			Atlas atlas = _BaseNotification.notificationAtlas;

			// Green is the default and serves the positive type; negative and bonus swap in red
			// and orange.
			AtlasSprite sprite = atlas["title.green.glow"];
			appearColor = Color.white;

			switch (spriteType)
			{
				case SptiteType.negative:
					sprite = atlas["title.red.glow"];
					break;
				case SptiteType.bonus:
					sprite = atlas["title.orange.glow"];
					break;
			}

			// Base size is 1.2236 by 0.1934 screen heights times flareScale; at 0.85 that is about
			// 1.04 by 0.164.
			ScreenHeight sizeX = new ScreenHeight(1.2236f * flareScale);
			ScreenHeight sizeY = new ScreenHeight(0.1934f * flareScale);

			this.SetSprite(sprite, SpriteSetMode.textureOnly)
				.Style("center:0px;color:#fff0;")
				.SetOuter(parent.root)
				.AppendTo(parent);

			width = sizeX;
			height = sizeY;

			flareHolder = new LanteTra.UI.Rect()
				.Style("center:0px;middle:0px;width:2px;height:2px;")
				.AppendTo(this);
			
			flare = new TexturedRect()
				.SetSprite(sprite, SpriteSetMode.textureOnly)
				.Style("center:0px;middle:0px;width:1.2236sh;height:0.1934sh;color:#fff0;")
				.SetOuter(parent.root)
				.AppendTo(flareHolder) as TexturedRect;

			// Assigned after the flare's style so the scaled size replaces the fixed sizes given
			// there.
			flare.width = sizeX;
			flare.height = sizeY;

			// Starts at (1.1, 0.95) and grows to (1.85, 0.685) in Appear, so the flare spreads
			// sideways while thinning.
			flareHolder.scale = new Vector2(1.1f, 0.95f);
			
			Hide();
		}
		
		public void Appear()
		{
			Show();

			float time = 1f;
			
			// As chained, the glow fades to appearColor and back to transparent over 0.3 s each;
			// the flare fades back out in only 0.15 s.
			Animate(time * 0.3f, new Animations.Color(appearColor)).Animate(time * 0.3f,new Animations.Color(new Color(1,1,1,0)));
			
			flare.Animate(time * 0.3f,new Animations.Color(appearColor)).Animate(time*0.15f,	new Animations.Color(new Color(1,1,1,0)));
			
			flareHolder.Animate(time*0.3f, new Animations.Scale(new Vector2(1.85f,0.685f)));
		}
	}
}
