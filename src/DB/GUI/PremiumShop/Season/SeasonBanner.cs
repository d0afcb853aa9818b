/*
 * Shows a seasonal banner whose texture is chosen by the localization prefix, and tapping it
 * pushes an OfferToolkit onto the garage. The toolkit locks the shop atlas, lays a tiled dimming
 * background with a close button that pops the toolkit, and fills a horizontal scrolling strip
 * with offer tiles. Activation and Deactivation call their completion callback directly and then
 * hide or show the garage top bar, while Remove unlocks the shop atlas.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.GUI.Controllers;
using DB.GUI.PremiumShop.Offers;
using DB.PremiumShop.Actions;
using DB.PremiumShop.Actions.NewYear;
using System.Collections.Generic;
using DB.GUI.Garage;
using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;

namespace DB.GUI.PremiumShop.Season
{
	public class SeasonBanner : TexturedRect
	{
		private OwnerGarage garageGui;
		public SeasonBanner(OwnerGarage garageGui)
		{
			this.garageGui = garageGui;
			this.Style("center:0px;top:0.10sh;height:0.2171sh;width:0.4526sh;");
			this.onTap += TapOnBanner;
			// When no banner exists for the current prefix the load returns null and the English
			// banner is used instead.
			Texture2D myTex = Resources.Load<Texture2D>("texture/banners/ny/banner_"+ Localization.prefix);
			if(myTex == null)
				myTex = Resources.Load<Texture2D>("texture/banners/ny/banner_en");
			this.SetTexture(myTex);
		}

		void TapOnBanner (Element pSender, Event pEvent)
		{
			garageGui.PushToolkit(new OfferToolkit(garageGui));
		}
	}


	public class OfferToolkit : Toolkit
	{
		private Atlas sharedAtlas;
		private OwnerGarage garageGui;
		private Element background;

		public OfferToolkit(OwnerGarage garageGui)
		{
			// The lock lasts for the toolkit's lifetime; Remove releases it by the same "shop"
			// name.
			Atlas atlas = Atlas.LockTemporary("texture/gui/atlas/shop/","shop");
			this.garageGui = garageGui;

			// CreateBackground must run first: it sets sharedAtlas and background, which
			// CreateCloseButton reads.
			CreateBackground();
			CreateCloseButton();
			CreateBanners();
		}

		void CreateBackground()
		{
			sharedAtlas = Atlas.Get("shared");
			AtlasSprite shaderSprite = sharedAtlas["screen.shader"];
			// Tile size is 0.1 by 0.07 screen heights converted to pixels, repeated across the
			// whole screen.
			this.background = new TileTextureRect()
				.SetTexture(shaderSprite.texture, shaderSprite.uv, new Vector2(0.1f,0.07f) * LanteTra.UI.GUI.screenHeight, Vector2.zero)
				.Style("width:100%;height:100%;z-index:10;")
				.AppendTo(this.container)
				.FadeIn(0.3f);
		}

		void CreateCloseButton()
		{
			// The button is a child of the background, so it fades in with it.
			TexturedRect closeButton 	= new TexturedRect()
				.SetSprite(sharedAtlas["notification.close"], SpriteSetMode.textureAndSize)
				.Style("right:0.01sh;top:0.01sh;z-index:30;")
				.OnTap((s,e)=>{garageGui.PopToolkit();})
				.AppendTo(this.background) as TexturedRect;
		}

		void CreateBanners()
		{
			ScrollingZoneHorizontal zone = new ScrollingZoneHorizontal()
				.Style("width:100%;height:0.842sh;top:0.12sh;z-index:20;")
				.AppendTo(this.container) as ScrollingZoneHorizontal;

			// Content width is 3.8 screen heights, enough for the last tile placed at 3.256 screen
			// heights.
			zone.scrollingZoneSize = LanteTra.UI.GUI.screenHeight * 3.8f;

			// The first column, 0.882 screen heights wide, holds one tile at its top and two in
			// its bottom corners.
			Element sec1 = new Rect()
				.Style("width:0.882sh;height:100%;left:0.1sh;")
				.AppendTo(zone);

			ShopAction tile;
			tile = ShopAction.GetExisted<Bag_Small>();
			// Only a log line is written when an offer is absent, and its tile is skipped.
			if(tile == null){ Debug.Log("Alarma!"); } else
			tile.CreateTile ()
				.Style("top:0px;left:0px;")
				.AppendTo(sec1);

			tile = ShopAction.GetExisted<Chests_Legend>();
			if(tile == null){ Debug.Log("Alarma!"); } else
			tile.CreateTile ()
				.Style("bottom:0px;left:0px;")
				.AppendTo(sec1);

			tile = ShopAction.GetExisted<Chests_Epic>();
			if(tile == null){ Debug.Log("Alarma!"); } else
			tile.CreateTile ()
				.Style("bottom:0px;right:0px;")
				.AppendTo(sec1);

			tile = ShopAction.GetExisted<Bag_Medium>();
			if(tile == null){ Debug.Log("Alarma!"); } else
			tile.CreateTile ()
				.Style("top:0px;left:1.0sh;")
				.AppendTo(zone);

			// The second column at 1.902 screen heights stacks silver above gold, while the other
			// bags and the pack sit directly in the zone at fixed left offsets.
			sec1 = new Rect()
				.Style("width:0.43sh;height:100%;left:1.902sh;")
				.AppendTo(zone);

			tile = ShopAction.GetExisted<Currency_Silver>();
			if(tile == null){ Debug.Log("Alarma!"); } else
			tile.CreateTile ()
				.Style("top:0px;")
				.AppendTo(sec1);

			tile = ShopAction.GetExisted<Currency_Gold>();
			if(tile == null){ Debug.Log("Alarma!"); } else
			tile.CreateTile ()
				.Style("bottom:0px;")
				.AppendTo(sec1);

			tile = ShopAction.GetExisted<Bag_Huge>();
			if(tile == null){ Debug.Log("Alarma!"); } else
			tile.CreateTile ()
				.Style("top:0px;left:2.353sh;")
				.AppendTo(zone);

			tile = ShopAction.GetExisted<ArtistPack>();
			if(tile == null){ Debug.Log("Alarma!"); } else
			tile.CreateTile ()
				.Style("top:0px;left:3.256sh;")
				.AppendTo(zone);
		}

		public override bool StopRendering ()
		{
			return true;
		}

		/// <summary>
		/// The top bar is hidden only after the callback returns, and Deactivation shows it again
		/// in the same order.
		/// </summary>
		public override void Activation (System.Action onComplited)
		{
			base.Activation (onComplited);
			onComplited();

			garageGui.topBar.HideBar();
		}

		public override void Deactivation (System.Action onComplited)
		{
			base.Deactivation (onComplited);
			onComplited();

			garageGui.topBar.ShowBar();
		}

		public override void Remove ()
		{
			// This unlock pairs with the lock taken in the constructor.
			base.Remove ();
			Atlas.UnlockTemporary("shop");
		}
	}

}
